using System;
using System.Security.Cryptography;
using System.Text;

namespace Zenrilio.WelnoTec.MachineCode
{
    /// <summary>
    /// Kod komputera: skrót nazwy komputera, ten sam przy każdym wywołaniu na danym komputerze.
    /// </summary>
    public static class MachineCodeGenerator
    {
        public static string Generate()
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()));
                // Np. "1A2B-3C4D-5E6F-7A8B".
                return BitConverter.ToString(hash, 0, 8).Replace("-", "").Insert(12, "-").Insert(8, "-").Insert(4, "-");
            }
        }
    }
}
