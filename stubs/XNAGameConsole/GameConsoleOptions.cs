/*
 * Stand-in for the outside in-game console library's options (XNAGameConsole), which no package
 * registry serves. Holds only the settings Game1 changes: the toggle key, the prompt, its colour and
 * whether written output opens the console.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XNAGameConsole
{
    public class GameConsoleOptions
    {
        #region Public Properties
        /// <summary>
        /// A new press of this key opens or closes the console; the key's character is never typed.
        /// </summary>
        public Keys ToggleKey { get; set; }

        /// <summary>
        /// Drawn in front of the line being typed, and in front of each echoed command line.
        /// </summary>
        public string Prompt { get; set; }

        public Color PromptColor { get; set; }

        /// <summary>
        /// When true, WriteLine opens a closed console; when false, output only collects.
        /// </summary>
        public bool OpenOnWrite { get; set; }
        #endregion

        public GameConsoleOptions()
        {
            ToggleKey = Keys.OemTilde;
            Prompt = ">";
            PromptColor = Color.White;
            OpenOnWrite = true;
        }
    }
}
