/*
 * Console command getheropos that reports the world position of the player's or the enemy's hero
 * as text, read from the ModelManager passed in at construction.
 */
using XNAGameConsole;


namespace PoniesVsDragons.ConsoleCommands
{
    class GetHeroPositionCommand : IConsoleCommand
    {
        ModelManager modelManager;

        public GetHeroPositionCommand(ModelManager modelManager)
        {
            this.modelManager = modelManager;
        }

        public string Description
        {
            get { return "Set a hero's position"; }
        }

        public string Execute(string[] arguments)
        {
            // Only a single argument of exactly player or enemy is accepted; any other count or
            // value falls through to the usage string. The position is only read and never
            // changed.
            if (arguments.Length == 1)
            {
                // Check which player's hero to report
                if (arguments[0] == "player")
                {
                    return "Player hero moved to " + modelManager.PlayerHero.Position.ToString();
                }
                else if (arguments[0] == "enemy")
                {
                    return "Enemy hero moved to " + modelManager.EnemyHero.Position.ToString();
                }
            }
            return "Usage: getheropos player";
        }

        public string Name
        {
            get { return "getheropos"; }
        }
    }
}
