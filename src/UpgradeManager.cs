/*
 * Holds every upgrade of both factions, read once from upgrades.xml the first time GetInstance is
 * called, and records which ones have been bought in each UpgradeInfo's Purchased flag. Callers get
 * the stored UpgradeInfo objects themselves, never copies. Buying an upgrade only takes the gold
 * and marks it; applying it to units is left to the caller (ModelManager.AddUpgradeToExistingUnits),
 * and units created later read the bought upgrades' modifiers and abilities from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    class UpgradeManager
    {
        #region Fields
        /// <summary>
        /// A relative path, so the file is looked up from the process's working directory, like
        /// gameoptions.xml.
        /// </summary>
        private const string UPGRADES_FILE = "upgrades.xml";
        /// <summary>
        /// Created on the first GetInstance call and then reused for every later call.
        /// </summary>
        private static UpgradeManager instance;
        /// <summary>
        /// Guards creation and purchases; projectile worker threads also call GetInstance.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Every upgrade of every faction, in file order. The list itself never changes after
        /// loading; only the Purchased flags of its entries do.
        /// </summary>
        private List<UpgradeInfo> upgrades;
        #endregion

        #region Constructors
        /// <summary>
        /// The first call loads upgrades.xml; if loading throws, the exception reaches the caller
        /// and instance stays null, so the next call tries to load again.
        /// </summary>
        public static UpgradeManager GetInstance()
        {
            if (instance == null)
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new UpgradeManager();
                    }
                }
            }
            return instance;
        }

        private UpgradeManager()
        {
            LoadUpgrades();
        }

        private void LoadUpgrades()
        {
            XDocument document = XDocument.Load(UPGRADES_FILE);
            upgrades = document.Element("Upgrades").Elements("Upgrade")
                .Select(u => new UpgradeInfo(u)).ToList();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Marks every upgrade as not bought, so a new match starts with nothing purchased.
        /// </summary>
        public static void Reset()
        {
            UpgradeManager manager = GetInstance();
            lock (padlock)
            {
                manager.upgrades.ForEach(u => u.Purchased = false);
            }
        }

        /// <summary>
        /// All of the faction's upgrades, in file order.
        /// </summary>
        public List<UpgradeInfo> GetUpgradesForFaction(Faction faction)
        {
            return upgrades.Where(u => u.Faction == faction).ToList();
        }

        /// <summary>
        /// The tops of the faction's upgrade trees: its upgrades that no upgrade of the same
        /// faction lists as a child, in file order.
        /// </summary>
        public List<UpgradeInfo> GetRootUpgradesForFaction(Faction faction)
        {
            List<UpgradeInfo> factionUpgrades = GetUpgradesForFaction(faction);
            return factionUpgrades.Where(u => !factionUpgrades.Any(p => p.Children.Contains(u.Name))).ToList();
        }

        /// <summary>
        /// The faction's upgrade with the given name, or null if it has none.
        /// </summary>
        public UpgradeInfo GetUpgrade(Faction faction, string name)
        {
            return upgrades.FirstOrDefault(u => u.Faction == faction && u.Name == name);
        }

        /// <summary>
        /// True when the hero's faction has the upgrade, it is not yet bought, and it is either the
        /// top of a tree or its parent has been bought. Gold is not considered.
        /// </summary>
        public bool IsUpgradeAvailable(Hero hero, string upgradeName)
        {
            UpgradeInfo upgrade = GetUpgrade(hero.Faction, upgradeName);
            if (upgrade == null || upgrade.Purchased)
            {
                return false;
            }

            List<UpgradeInfo> parents = upgrades
                .Where(u => u.Faction == hero.Faction && u.Children.Contains(upgradeName)).ToList();
            return parents.Count == 0 || parents.Any(p => p.Purchased);
        }

        /// <summary>
        /// Buys the upgrade for the hero if it is available and the hero has enough gold: the cost
        /// is taken from the hero's gold and the upgrade is marked as purchased. The upgrade is not
        /// applied to any unit here.
        /// </summary>
        /// <returns>True if the upgrade was bought.</returns>
        public bool PurchaseUpgrade(Hero hero, string upgradeName)
        {
            lock (padlock)
            {
                UpgradeInfo upgrade = GetUpgrade(hero.Faction, upgradeName);
                if (!IsUpgradeAvailable(hero, upgradeName) || hero.Gold < upgrade.Cost)
                {
                    return false;
                }

                hero.Gold -= upgrade.Cost;
                upgrade.Purchased = true;
                return true;
            }
        }

        /// <summary>
        /// The modifiers of every bought upgrade of the faction for the given unit type, in file
        /// order.
        /// </summary>
        public List<ModifierInfo> GetUpgradeModifiers(Faction faction, Type unitType)
        {
            return PurchasedUpgrades(faction, unitType).SelectMany(u => u.Modifiers).ToList();
        }

        /// <summary>
        /// The ability names of every bought upgrade of the faction for the given unit type,
        /// skipping upgrades without an ability.
        /// </summary>
        public IEnumerable<string> GetUpgradeAbilities(Faction faction, Type unitType)
        {
            return PurchasedUpgrades(faction, unitType).Select(u => u.Ability)
                .Where(a => !string.IsNullOrEmpty(a)).ToList();
        }
        #endregion

        #region Private Methods
        private IEnumerable<UpgradeInfo> PurchasedUpgrades(Faction faction, Type unitType)
        {
            return upgrades.Where(u => u.Purchased && u.Faction == faction && u.UnitType == unitType);
        }
        #endregion
    }
}
