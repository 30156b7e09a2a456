/*
 * Holds hero spawn positions for both factions plus shared hero stats, and writes them to a
 * HeroPlacementOptions XML element. The shared stats are written once at the top level. They are
 * followed by one Hero element per side, marked with a faction attribute.
 */
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public struct HeroOptions
    {
        public Vector2 PlayerHeroLocation { get; set; }
        public Vector2 EnemyHeroLocation { get; set; }

        public int InitialHealth { get; set; }
        public float DeathCooldown { get; set; }
        public float HealthRegenRate { get; set; }
        public float GoldRegenRate { get; set; }
        public int GoldOnKill { get; set; }

        /// <summary>
        /// Every value is stored as given, with no range check. A zero or negative health or rate
        /// passes through unchanged to ToXElement.
        /// </summary>
        public HeroOptions(Vector2 playerHeroLocation, Vector2 enemyHeroLocation, int initialHealth, 
                           float deathCooldown, float healthRegenRate, float goldRegenRate, int goldOnKill)
            : this()
        {
            this.PlayerHeroLocation = playerHeroLocation;
            this.EnemyHeroLocation = enemyHeroLocation;
            this.InitialHealth = initialHealth;
            this.DeathCooldown = deathCooldown;
            this.HealthRegenRate = healthRegenRate;
            this.GoldRegenRate = goldRegenRate;
            this.GoldOnKill = goldOnKill;
        }

        public XElement ToXElement()
        {
            XElement heroOptions = new XElement("HeroPlacementOptions");
            heroOptions.Add(new XElement("Health", InitialHealth));
            // XElement formats float content with invariant culture, so the decimal separator does
            // not depend on the locale.
            heroOptions.Add(new XElement("DeathCooldown", DeathCooldown));
            heroOptions.Add(new XElement("HealthRegenRate", HealthRegenRate));
            heroOptions.Add(new XElement("GoldRegenRate", GoldRegenRate));
            heroOptions.Add(new XElement("GoldOnKill", GoldOnKill));

            XElement playerHero = new XElement("Hero");
            // Both heroes use the element name Hero; the faction attribute is the only thing
            // telling them apart.
            playerHero.SetAttributeValue("faction", "Player");
            playerHero.Add(new XElement("Xpos", PlayerHeroLocation.X));
            // Unlike CityOptions and TowerOptions, Y is written here as it is, so (10, 30) is
            // saved as Ypos 30.
            playerHero.Add(new XElement("Ypos", PlayerHeroLocation.Y));

            heroOptions.Add(playerHero);

            XElement enemyHero = new XElement("Hero");
            enemyHero.SetAttributeValue("faction", "Enemy");
            enemyHero.Add(new XElement("Xpos", EnemyHeroLocation.X));
            enemyHero.Add(new XElement("Ypos", EnemyHeroLocation.Y));

            heroOptions.Add(enemyHero);

            return heroOptions;
        }
    }
}
