/*
 * Stand-in for the outside in-game console library's command interface (XNAGameConsole), which no
 * package registry serves. The eight classes in src/ConsoleCommands implement it and GameConsole
 * runs them by Name.
 */
namespace XNAGameConsole
{
    /// <summary>
    /// A command the console runs when the first word of an entered line equals Name.
    /// </summary>
    public interface IConsoleCommand
    {
        /// <summary>
        /// The word that runs this command; matched exactly.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// One line shown by the built-in help command.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Runs the command. The arguments are the entered words after the name (an empty array
        /// when there are none); a double-quoted group arrives as one argument with its quotes.
        /// The returned text is printed, one output line per '\n'-separated part.
        /// </summary>
        string Execute(string[] arguments);
    }
}
