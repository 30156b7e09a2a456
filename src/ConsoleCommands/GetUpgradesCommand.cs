/*
 * Provides a console command that lists the upgrades available to the player's or the enemy's
 * faction. It expects exactly one argument, "player" or "enemy". Any other input returns the usage
 * text.
 */
using System.Collections.Generic;
using XNAGameConsole;

namespace PoniesVsDragons.ConsoleCommands
{
    class GetUpgradesCommand : IConsoleCommand
    {
        private ModelManager modelManager;
        #region Public Properties
        public string Name
        {
            get { return "getupgrades"; }
        }

        public string Description
        {
            get { return "Get Upgrade properties"; }
        }
        #endregion

        #region Constructors
        public GetUpgradesCommand(ModelManager modelManager)
        {
            this.modelManager = modelManager;
        }
        #endregion

        #region Public Methods
        public string Execute(string[] arguments)
        {
            string result = "Usage: getupgrades faction";
            UpgradeManager upgradeManager = UpgradeManager.GetInstance();
            if (arguments.Length == 1)
            {
                // Any word other than "player" resolves to the enemy's faction here. The next
                // check then discards every word except the two accepted ones.
                Faction faction = arguments[0] == "player" ? modelManager.PlayerHero.Faction : modelManager.EnemyHero.Faction;
                if (arguments[0] == "player" || arguments[0] == "enemy")
                {
                    result = "List of Upgrades:\n";
                    List<UpgradeInfo> upgrades = upgradeManager.GetUpgradesForFaction(faction);
                    foreach (UpgradeInfo upgrade in upgrades)
                    {
                        // Each upgrade's text is followed by a separator line. For example, two
                        // upgrades produce the header, upgrade, separator, upgrade, separator.
                        result += upgrade.ToString() + "\n-----------------------------------------------------\n";
                    }
                    
                }
            }
            // With a wrong argument count or an unknown word, the initial usage string is what
            // comes back.
            return result;
        }
        #endregion
    }
}
