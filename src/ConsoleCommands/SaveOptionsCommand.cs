/*
 * Provides a console command, saveoptions, that writes the current options through OptionManager
 * to the single file name given. It returns a success message, or the usage text when the argument
 * count is not one.
 */
using XNAGameConsole;

namespace PoniesVsDragons.ConsoleCommands
{
    class SaveOptionsCommand : IConsoleCommand
    {
        #region IConsoleCommand Members

        public string Name
        {
            get { return "saveoptions"; }
        }

        public string Description
        {
            get { return "Save Options to File"; }
        }

        public string Execute(string[] arguments)
        {
            string output = "Usage: saveoptions filename.xml";
            // No arguments, or more than one, leave the usage text as the result and save nothing.
            if (arguments.Length == 1)
            {
                OptionManager.GetInstance().SaveOptions(arguments[0]);
                output = "Successfully saved options to " + arguments[0];
            }

            return output;
        }

        #endregion
    }
}
