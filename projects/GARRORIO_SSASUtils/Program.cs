/*
 * Hands the command-line arguments to SSASUtils.Run and returns its result as the process exit
 * code.
 */
using DorveTix.SSAS;

namespace GARRORIO_SSASUtils
{
    class Program
    {
        static int Main(string[] args)
        {
            return new SSASUtils().Run(args);
        }
    }
}
