/*
 * Console command that adds a rotation in degrees to the player or enemy hero of the ModelManager
 * given at construction. Execute expects exactly a side keyword and a number, such as "player
 * 10.1", and returns a message for the console.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace PoniesVsDragons.ConsoleCommands
{
    internal class SetHeroFacingCommand : XNAGameConsole.IConsoleCommand
    {
        private ModelManager modelManager;

        public SetHeroFacingCommand(ModelManager modelManager)
        {
            this.modelManager = modelManager;
        }

        public string Name
        {
            get { return "setherofacing"; }
        }

        public string Description
        {
            get { return "Add a value (in degrees) to the given hero's (player/enemy) rotation"; }
        }

        public string Execute(string[] arguments)
        {
            if (arguments.Length == 2)
            {
                float degrees;

                // TryParse uses the current culture, so the decimal separator follows the
                // machine's locale.
                if (float.TryParse(arguments[1], out degrees))
                {
                    // A valid number with an unknown side keyword falls through to the usage
                    // message, not the parse error.
                    if (arguments[0] == "player")
                    {
                        modelManager.PlayerHero.RotateByDegrees(degrees);

                        return "Player hero rotated by " + degrees + " degrees";
                    }
                    else if (arguments[0] == "enemy")
                    {
                        modelManager.EnemyHero.RotateByDegrees(degrees);

                        return "Enemy hero rotated by " + degrees + " degrees";
                    }
                }
                else
                {
                    return "Unable to parse rotation amount.";
                }
            }

            return "Usage: setherofacing player 10.1";
        }
    }
}
