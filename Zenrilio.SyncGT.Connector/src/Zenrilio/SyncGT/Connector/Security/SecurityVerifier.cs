/*
 * Compares the strong-name public keys of two loaded assemblies byte by byte, and separately
 * throws MethodAccessException when the caller passes a false initialization flag; the methods
 * share no state.
 */
using System;
using System.Reflection;

namespace Zenrilio.SyncGT.Connector.Security
{
    public static class SecurityVerifier
    {
        /// <summary>
        /// Zwraca informację czy dwie wersje zostały podpisane tym samym kluczem
        /// </summary>
        public static bool PublicKeysEqual(Assembly assembly1, Assembly assembly2)
        {
            if (assembly1 == null)
            {
                throw new ArgumentNullException("assembly1");
            }
            if (assembly2 == null)
            {
                throw new ArgumentNullException("assembly2");
            }
            byte[] publicKey1 = assembly1.GetName().GetPublicKey();
            byte[] publicKey2 = assembly2.GetName().GetPublicKey();

            // Both keys must be non-null and equal in length, and the first must be non-empty, so
            // two unsigned assemblies never compare equal.
            if ((publicKey1 != null) && (publicKey2 != null) && publicKey1.Length != 0 && (publicKey1.Length == publicKey2.Length))
            {
                for (int i = 0; i < publicKey1.Length; i++)
                {
                    // Stops at the first differing byte; finishing the loop means every byte
                    // matched.
                    if (publicKey1[i] != publicKey2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sprawdza czy wywoływanie metody zostało autoryzowane
        /// </summary>
        public static void VerifyAccess(bool initialized)
        {
            // Only the passed flag is checked; the caller decides what it means.
            if (!initialized)
            {
                throw new MethodAccessException("Caller verification failed");
            }
        }
    }
}
