/*
 * Runs a Workflow built from the command-line arguments and returns its result as the exit code.
 * Any exception is printed instead, and the exit code is 1.
 */
using System;

namespace ZenleZa.Quaralix.Backup
{
    class Program
    {

        static int Main(string[] args)
        {
            int returnCode = 1;

            try
            {
                returnCode = new Workflow(args).Run();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"\nWystąpił błąd: {ex.GetType().Name}");
                Console.WriteLine(ex.Message);
            }

            return returnCode;
        }
    }
}
