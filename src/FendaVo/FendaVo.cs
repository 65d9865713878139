/*
 * Entry point that passes the command-line arguments to UtilityProgram's RunMain, specialised with
 * GARRORIO_SqlUtilManager.
 */
using GARRORIO.Framework.Classes;
using RalvoVia;

namespace FendaVo
{
    class FendaVo
    {
        //*** Main Function ****************************************************

        static int Main(string[] args)
        {
            // RunMain's integer result becomes the process exit code.
            return UtilityProgram < GARRORIO_SqlUtilManager >.RunMain(args);
        } //End Of Main Function
    }
}
