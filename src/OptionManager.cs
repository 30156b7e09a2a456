/*
 * Builds one shared settings object that reads gameoptions.xml the first time GetInstance is
 * called, turning each XML section into an options object exposed through properties. Later
 * property sets change only the copy in memory until SaveOptions writes an options element, built
 * from the control type, logo time, level of detail and each options object's own element, to the
 * given file, in the form LoadOptions reads. City
 * and tower positions are stored twice: once with the file's y negated, and once reflected through
 * the origin for the opposing side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public class OptionManager
    {
        /// <summary>
        /// A relative path, so the file is looked up from the process's working directory.
        /// </summary>
        private const string OPTIONS_FILE = "gameoptions.xml";
        /// <summary>
        /// Created on the first GetInstance call and then reused for every later call.
        /// </summary>
        private static OptionManager instance;

        private ControlType playerControlType;
        private TimeSpan logoScreenMinDisplay;

        private Faction playerFaction;

        private SceneOptions scene;
        private CityOptions cities;
        private TowerOptions towers;
        private HeroOptions heroes;
        private CreepOptions creeps;
        private UnitOptions units;
        private AbilityOptions abilities;
        private PickupOptions pickups;

        /// <summary>
        /// Read from PerformanceOptions/LevelOfDetail at load and adjustable through LevelOfDetail.
        /// </summary>
        private int lod;

        public ControlType PlayerControlType
        {
            get { return playerControlType; }
            set { playerControlType = value; }
        }
        public Faction PlayerFaction
        {
            get { return playerFaction; }
            set { playerFaction = value; }
        }
        public TimeSpan LogoScreenMinDisplay
        {
            get { return logoScreenMinDisplay; }
        }
        /// <summary>
        /// Fixed at 80 rather than read from the file, as is UpgradeHeight.
        /// </summary>
        public int UpgradeWidth
        {
            get { return 80; }
        }
        public int UpgradeHeight
        {
            get { return 80; }
        }
        public SceneOptions Scene
        {
            get { return scene; }
        }
        public CityOptions Cities
        {
            get { return cities; }
        }
        public TowerOptions Towers
        {
            get { return towers; }
        }
        public HeroOptions Heroes
        {
            get { return heroes; }
            set { heroes = value; }
        }
        public CreepOptions Creeps
        {
            get { return creeps; }
        }
        public UnitOptions Units
        {
            get { return units; }
        }
        public PickupOptions Pickups
        {
            get { return pickups; }
        }

        public int LevelOfDetail
        {
            get { return lod; }
            set { lod = value; }
        }

        /// <summary>
        /// Passes through the ability table built by AbilityOptions from the AbilityOptions
        /// element.
        /// </summary>
        public Dictionary<string, AbilityInfo> Abilities
        {
            get { return abilities.Abilities; }
        }

        public Keys ConsoleKey
        {
            get { return Keys.OemTilde; }
        }

        /// <summary>
        /// The first call runs LoadOptions; if loading throws, the exception reaches the caller and
        /// instance stays null, so the next call tries to load again.
        /// </summary>
        public static OptionManager GetInstance()
        {
            if (instance == null)
            {
                instance = new OptionManager();
            }
            return instance;
        }

        private OptionManager()
        {
             //Load default options from file.
             LoadOptions();
        }

        private void LoadOptions()
        {
            // Elements read below with a direct cast are required: a missing one gives a null
            // element, and the cast throws. Only the ...ForElement helpers tolerate absence.
            XDocument document = XDocument.Load(OPTIONS_FILE);
            XElement optionNode = document.Element("options");

            // Enum.Parse is case-sensitive here, so the text must match a ControlType name exactly
            // or it throws ArgumentException.
            this.playerControlType = (ControlType)Enum.Parse(typeof(ControlType), optionNode.Element("PlayerControlType").Value);

            // The value is seconds and may be fractional; 2.5 gives a 2.5 second minimum.
            this.logoScreenMinDisplay = TimeSpan.FromSeconds((double)optionNode.Element("LogoScreenMinDisplay"));

            XElement sceneNode = optionNode.Element("SceneOptions");
            XElement mapPropNode = sceneNode.Element("MapProperties");
            // Tree count, plant count and clutter radius come from SceneOptions, while map width
            // and height come from its nested MapProperties element.
            this.scene = new SceneOptions((int)sceneNode.Element("NumberOfTrees"), (int)sceneNode.Element("NumberOfPlants"),
                (float)sceneNode.Element("ClutterRadius"), (int)mapPropNode.Element("Width"), (int)mapPropNode.Element("Height"));

            XElement cityNode = optionNode.Element("CityPlacementOptions");
            LoadCityOptions(cityNode);

            XElement towerNode = optionNode.Element("TowerPlacementOptions");
            LoadTowerOptions(towerNode);

            XElement heroNode = optionNode.Element("HeroPlacementOptions");
            LoadHeroOptions(heroNode);

            XElement abilityNode = optionNode.Element("AbilityOptions");
            // The ability and pickup sections are handed over whole, and their constructors parse
            // them.
            this.abilities = new AbilityOptions(abilityNode);

            XElement creepNode = optionNode.Element("CreepOptions");
            this.creeps = new CreepOptions((int)creepNode.Element("Health"), (int)creepNode.Element("MoveSpeed"));

            this.lod = (int)optionNode.Element("PerformanceOptions").Element("LevelOfDetail");

            // Not read from the file: 5 degrees is converted to radians, about 0.0873.
            this.units = new UnitOptions(MathHelper.ToRadians(5f));

            XElement pickupNode = optionNode.Element("PickupOptions");
            this.pickups = new PickupOptions(pickupNode);
        }

        /// <summary>
        /// Saving an XElement replaces any existing file with that name.
        /// </summary>
        public void SaveOptions(string filename)
        {
            XElement options = new XElement("options");
            options.Add(new XElement("PlayerControlType", this.PlayerControlType.ToString()));
            // Written in seconds, as LoadOptions reads it.
            options.Add(new XElement("LogoScreenMinDisplay", this.LogoScreenMinDisplay.TotalSeconds));
            options.Add(this.scene.ToXElement());
            options.Add(this.cities.ToXElement());
            options.Add(this.towers.ToXElement());
            options.Add(this.heroes.ToXElement());
            options.Add(this.abilities.ToXElement());
            options.Add(this.creeps.ToXElement());
            options.Add(new XElement("PerformanceOptions", new XElement("LevelOfDetail", this.lod)));
            options.Add(this.pickups.ToXElement());

            options.Save(filename);
        }

        private void LoadCityOptions(XElement cityNode)
        {
            // GoldOnKill is optional and becomes 0 when absent; the MainCity fields are required.
            int goldOnKill = IntegerForElement(cityNode, "GoldOnKill");
            XElement mainCity = cityNode.Element("MainCity");
            int mainX = (int)mainCity.Element("Xpos");
            int mainY = (int)mainCity.Element("Ypos");
            int mainHealth = (int)mainCity.Element("Health");
            // The file's y is negated for the first side, and the reflected copy negates x
            // instead. File position (100, 50) gives (100, -50) and (-100, 50).
            Vector2 mainCityPos = new Vector2(mainX, -mainY);
            Vector2 mainCityPosReflected = new Vector2(-mainX, mainY);

            List<Vector2> cityPos = new List<Vector2>();
            List<Vector2> cityPosReflected = new List<Vector2>();
            // Holds the health of the last AncillaryCity read, so all ancillary cities share that
            // one value; it stays 0 if there are none.
            int cityHealth = 0;
            foreach (XElement city in cityNode.Elements("AncillaryCity"))
            {
                float cityX = (float)city.Element("Xpos");
                float cityY = (float)city.Element("Ypos");
                cityHealth = (int)city.Element("Health");
                // Each ancillary city keeps the same index in both lists, so entry i in one list
                // mirrors entry i in the other.
                cityPos.Add(new Vector2(cityX, -cityY));
                cityPosReflected.Add(new Vector2(-cityX, cityY));
            }

            this.cities = new CityOptions(mainCityPos, cityPos, mainCityPosReflected, cityPosReflected,
                mainHealth, cityHealth, goldOnKill);
        }


        private void LoadTowerOptions(XElement towerNode)
        {
            List<Vector2> towerPos = new List<Vector2>();
            List<Vector2> towerPosReflected = new List<Vector2>();
            // As with cities, the last Tower's health applies to all towers, and it stays 0 when
            // no Tower element exists.
            int towerHealth = 0;

            foreach (XElement tower in towerNode.Elements("Tower"))
            {
                float towerX = (float)tower.Element("Xpos");
                float towerY = (float)tower.Element("Ypos");
                towerHealth = (int)tower.Element("Health");
                towerPos.Add(new Vector2(towerX, -towerY));
                towerPosReflected.Add(new Vector2(-towerX, towerY));
            }

            // PlacementRange is required, while GoldOnKill falls back to 0.
            float placementRange = (float)towerNode.Element("PlacementRange");
            int goldOnKill = IntegerForElement(towerNode, "GoldOnKill");

            this.towers = new TowerOptions(towerPos, towerPosReflected, towerHealth, placementRange, goldOnKill);
        }

        private void LoadHeroOptions(XElement heroNode)
        {
            // The first Hero whose faction attribute is "Player" is used. Any Hero without a
            // faction attribute throws here, and if no match is found the position read below
            // throws.
            XElement playerHero = heroNode.Elements("Hero").Where(e => e.Attribute("faction").Value == "Player").FirstOrDefault();
            XElement enemyHero = heroNode.Elements("Hero").Where(e => e.Attribute("faction").Value == "Enemy").FirstOrDefault();
            // Hero positions are used as written, without the y negation applied to cities and
            // towers.
            Vector2 heroPos = new Vector2((float)playerHero.Element("Xpos"), (float)playerHero.Element("Ypos"));
            Vector2 heroPosEnemy = new Vector2((float)enemyHero.Element("Xpos"), (float)enemyHero.Element("Ypos"));
            // Health, cooldown and regen rates sit directly under the hero section and apply to
            // both heroes.
            int health = (int)heroNode.Element("Health");
            float deathCooldown = (float)heroNode.Element("DeathCooldown");
            float healthRegenRate = (float)heroNode.Element("HealthRegenRate");
            float goldRegenRate = (float)heroNode.Element("GoldRegenRate");
            int goldOnKill = IntegerForElement(heroNode, "GoldOnKill");
            this.heroes = new HeroOptions(heroPos, heroPosEnemy, health, deathCooldown,
                healthRegenRate, goldRegenRate, goldOnKill);

        }

        /// <summary>
        /// These helpers return a default (0, false or an empty string) only when the child is
        /// absent; a child whose text cannot be converted still makes the cast throw
        /// FormatException.
        /// </summary>
        public static float FloatForElement(XElement element, string name)
        {
            return element.Element(name) != null ? (float)element.Element(name) : 0;
        }

        public static int IntegerForElement(XElement element, string name)
        {
            return element.Element(name) != null ? (int)element.Element(name) : 0;
        }

        public static bool BooleanForElement(XElement element, string name)
        {
            return element.Element(name) != null ? (bool)element.Element(name) : false;
        }

        public static string StringForElement(XElement element, string name)
        {
            return element.Element(name) != null ? element.Element(name).Value : "";
        }
    }
}
