/*
 * Stand-in for the outside in-game console library (XNAGameConsole), which no package registry
 * serves. The constructor adds the console's own drawable component to game.Components, because
 * Game1 never adds, updates or draws the console. While the console is open, characters from the
 * window's TextInput event build a line; Enter runs the command whose Name is the line's first word,
 * with the remaining words as arguments (a double-quoted group stays one word, quotes kept), and
 * prints each line of its result. Echoed command lines, results, errors and WriteLine text all
 * collect in one output list that the component draws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameConsole
{
    public class GameConsole
    {
        /// <summary>
        /// The built-in command that lists every added command as "Name: Description".
        /// </summary>
        private const string HelpCommandName = "help";

        private GameConsoleOptions options;

        /// <summary>
        /// Keyed by Name, so adding a command under a name already present replaces the earlier one.
        /// </summary>
        private Dictionary<string, IConsoleCommand> commands;

        private List<string> output;
        private StringBuilder inputLine;
        private bool opened;

        #region Public Properties
        public GameConsoleOptions Options
        {
            get { return options; }
        }

        /// <summary>
        /// True while the console is shown and takes typed text.
        /// </summary>
        public bool Opened
        {
            get { return opened; }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Every output line so far, oldest first: echoed command lines, command results, errors and
        /// WriteLine text.
        /// </summary>
        internal ReadOnlyCollection<string> OutputLines
        {
            get { return output.AsReadOnly(); }
        }

        /// <summary>
        /// The line typed so far, without the prompt.
        /// </summary>
        internal string InputLine
        {
            get { return inputLine.ToString(); }
        }
        #endregion

        /// <summary>
        /// Creates a closed console and adds its drawable component to game.Components; the
        /// component draws with the given sprite batch.
        /// </summary>
        public GameConsole(Game game, SpriteBatch spriteBatch)
        {
            options = new GameConsoleOptions();
            commands = new Dictionary<string, IConsoleCommand>();
            output = new List<string>();
            inputLine = new StringBuilder();

            game.Window.TextInput += Window_TextInput;
            game.Components.Add(new GameConsoleComponent(game, this, spriteBatch));
        }

        /// <summary>
        /// Adds commands; one whose Name is already present replaces the earlier command.
        /// </summary>
        public void AddCommand(params IConsoleCommand[] commands)
        {
            foreach (IConsoleCommand command in commands)
            {
                this.commands[command.Name] = command;
            }
        }

        /// <summary>
        /// Adds text to the output, one line per '\n'-separated part, and opens the console only when
        /// Options.OpenOnWrite is true.
        /// </summary>
        public void WriteLine(string text)
        {
            output.AddRange(text.Split('\n'));
            if (options.OpenOnWrite)
            {
                opened = true;
            }
        }

        /// <summary>
        /// Opens a closed console or closes an open one; called by the component on a new press of
        /// Options.ToggleKey.
        /// </summary>
        internal void Toggle()
        {
            opened = !opened;
        }

        /// <summary>
        /// Handles one typed character: '\r' or '\n' runs the typed line, '\b' deletes the last
        /// character, other control characters are ignored and anything else is appended.
        /// </summary>
        internal void TypeCharacter(char character)
        {
            if (character == '\r' || character == '\n')
            {
                RunInputLine();
            }
            else if (character == '\b')
            {
                if (inputLine.Length > 0)
                {
                    inputLine.Remove(inputLine.Length - 1, 1);
                }
            }
            else if (!char.IsControl(character))
            {
                inputLine.Append(character);
            }
        }

        /// <summary>
        /// MonoGame raises TextInput for printable characters and for control keys such as Enter and
        /// Backspace. Text is taken only while open, and never from the toggle key itself.
        /// </summary>
        private void Window_TextInput(object sender, TextInputEventArgs e)
        {
            if (!opened || e.Key == options.ToggleKey)
            {
                return;
            }
            TypeCharacter(e.Character);
        }

        /// <summary>
        /// Echoes the typed line after the prompt, clears it and runs it. An empty line only echoes.
        /// </summary>
        private void RunInputLine()
        {
            string line = inputLine.ToString();
            inputLine.Clear();
            output.Add(options.Prompt + line);

            List<string> words = SplitWords(line);
            if (words.Count == 0)
            {
                return;
            }

            string name = words[0];
            string[] arguments = words.GetRange(1, words.Count - 1).ToArray();

            if (name == HelpCommandName)
            {
                foreach (IConsoleCommand command in commands.Values)
                {
                    output.Add(command.Name + ": " + command.Description);
                }
                return;
            }

            IConsoleCommand found;
            if (!commands.TryGetValue(name, out found))
            {
                output.Add("ERROR: Unknown command '" + name + "'. Type " + HelpCommandName + " for a list.");
                return;
            }

            string result;
            try
            {
                result = found.Execute(arguments);
            }
            catch (Exception e)
            {
                output.Add("ERROR: " + name + " failed: " + e.Message);
                return;
            }

            if (result != null)
            {
                output.AddRange(result.Split('\n'));
            }
        }

        /// <summary>
        /// Splits a line at spaces. Spaces between double quotes do not split, and the quotes stay in
        /// the word, so 'getability "group heal"' gives two words, the second '"group heal"'.
        /// </summary>
        private static List<string> SplitWords(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false;

            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    word.Append(c);
                }
                else if (c == ' ' && !quoted)
                {
                    if (word.Length > 0)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                    }
                }
                else
                {
                    word.Append(c);
                }
            }

            if (word.Length > 0)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
