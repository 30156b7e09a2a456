/*
 * Console command that moves the player or enemy hero to a point on the ground plane. The two
 * numbers become X and Z of the new position and Y is forced to 0, so "player 5 7" moves the hero
 * to (5, 0, 7).
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace PoniesVsDragons.ConsoleCommands
{
    internal class SetHeroPositionCommand : XNAGameConsole.IConsoleCommand
    {
        private ModelManager modelManager;

        public SetHeroPositionCommand(ModelManager modelManager)
        {
            this.modelManager = modelManager;
        }

        public string Description
        {
            get { return "Set a hero's position"; }
        }

        public string Execute(string[] arguments)
        {
            // Exactly three arguments are required; any other count returns the usage text.
            if (arguments.Length == 3)
            {
                float x, y, z;

                // The second number fills z, because the height is fixed separately below.
                if (!(float.TryParse(arguments[1], out x) && float.TryParse(arguments[2], out z)))
                {
                    return "Unable to parse coordinates.";
                }

                // Always set height to 0
                y = 0;

                Vector3 newPos = new Vector3(x, y, z);

                // Set the hero's position
                if (arguments[0] == "player")
                {
                    modelManager.PlayerHero.Position = newPos;
                    return "Player hero moved to " + newPos.ToString();
                }
                else if (arguments[0] == "enemy")
                {
                    modelManager.EnemyHero.Position = newPos;
                    return "Enemy hero moved to " + newPos.ToString();
                }
            }

            return "Usage: setheropos player x y";
        }

        public string Name
        {
            get { return "setheropos"; }
        }
    }
}
