/*
 * Console command "setherospawnpos" that moves the player's or the enemy's hero spawn point by
 * rewriting the hero options kept by the option manager.
 */
using PoniesVsDragons;
using XNAGameConsole;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.ConsoleCommands
{
    class SetHeroSpawnPositionCommand : IConsoleCommand
    {
        public string Description
        {
            get { return "Set a hero's spawn position"; }
        }

        public string Execute(string[] arguments)
        {
            // Exactly three arguments are expected: the side ("player" or "enemy") and then x and
            // y; any other count, or any other side, falls through to the usage text.
            if (arguments.Length == 3)
            {
                float x, y;
                // Both numbers must parse, using the current culture's number format; for "player
                // 100 250" the new location is (100, 250).
                if (!float.TryParse(arguments[1], out x) || !float.TryParse(arguments[2], out y))
                {
                    return "Unable to parse coordinates";
                }
                else
                {
                    Vector2 vec = new Vector2(x, y);
                    HeroOptions opt = OptionManager.GetInstance().Heroes;
                    if (arguments[0] == "player")
                    {
                        opt.PlayerHeroLocation = vec;
                        // The changed options are assigned back through the Heroes setter so the
                        // option manager keeps the new location.
                        OptionManager.GetInstance().Heroes = opt;
                        return "Player hero spawn point moved to " + vec.ToString();
                    } else if (arguments[0] == "enemy")
                    {
                        opt.EnemyHeroLocation = vec;
                        OptionManager.GetInstance().Heroes = opt;
                        return "Enemy hero spawn point moved to " + vec.ToString();
                    }
                }
            }
            return "Usage: setherospawnpos player x y";
        }

        public string Name
        {
            get { return "setherospawnpos"; }
        }
    }
}
