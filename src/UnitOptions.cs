/*
 * Plain option holders. UnitOptions keeps a maximum rotation speed. PickupOptions keeps pickup
 * attack, gold and health values plus a spawn interval, loading them from and writing them to
 * child elements with the same names.
 */
using System;

namespace PoniesVsDragons
{
    public class UnitOptions
    {
        public float MaxRotationSpeed { get; set; }

        public UnitOptions(float maxRotationSpeed)
        {
            this.MaxRotationSpeed = maxRotationSpeed;
        }
    }

    public class PickupOptions
    {

        public float AttackValue { get; set; }
        public float AttackDuration { get; set; }

        public float GoldValue { get; set; }
        public float HealthValue { get; set; }
        /// <summary>
        /// Stored as float seconds and converted on each read, e.g. 2.5 gives a TimeSpan of 2.5
        /// seconds.
        /// </summary>
        public TimeSpan SpawnInterval { get { return TimeSpan.FromSeconds(spawnInterval); } }
        private float spawnInterval;

        public PickupOptions(System.Xml.Linq.XElement pickup)
        {
            this.AttackValue = OptionManager.FloatForElement(pickup, "AttackValue");
            this.AttackDuration = OptionManager.FloatForElement(pickup, "AttackDuration");
            this.GoldValue = OptionManager.FloatForElement(pickup, "GoldValue");
            this.HealthValue = OptionManager.FloatForElement(pickup, "HealthValue");
            this.spawnInterval = OptionManager.FloatForElement(pickup, "SpawnInterval");
        }

        /// <summary>
        /// AttackDuration is not a parameter, so an instance built this way keeps its default of 0.
        /// </summary>
        public PickupOptions(float attackValue, float goldValue, float healthValue, float spawnInterval)
        {
            this.AttackValue = attackValue;
            this.GoldValue = goldValue;
            this.HealthValue = healthValue;
            this.spawnInterval = spawnInterval;
        }

        /// <summary>
        /// Writes spawnInterval as raw seconds, the same form the XML constructor reads back.
        /// </summary>
        public System.Xml.Linq.XElement ToXElement()
        {
            var pickup = new System.Xml.Linq.XElement("PickupOptions");

            pickup.Add(new System.Xml.Linq.XElement("AttackValue", AttackValue));
            pickup.Add(new System.Xml.Linq.XElement("AttackDuration", AttackDuration));
            pickup.Add(new System.Xml.Linq.XElement("GoldValue", GoldValue));
            pickup.Add(new System.Xml.Linq.XElement("HealthValue", HealthValue));
            pickup.Add(new System.Xml.Linq.XElement("SpawnInterval", spawnInterval));

            return pickup;
        }
    }
}
