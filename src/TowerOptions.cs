/*
 * TowerOptions holds tower positions for both sides with shared tower stats, and writes only the
 * player towers to a TowerPlacementOptions element. TowerInfo describes a single tower and writes
 * that tower alone.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public struct TowerOptions
    {
        public List<Vector2> PlayerTowerList { get; private set; }
        public List<Vector2> EnemyTowerList { get; private set; }

        public int TowerHealth { get; set; }
        public float PlacementRange { get; set; }
        public int GoldOnKill { get; set; }

        /// <summary>
        /// The lists are stored by reference, not copied.
        /// </summary>
        public TowerOptions(List<Vector2> playerTowerList, List<Vector2> enemyTowerList, int towerHealth, float placementRange, int goldOnKill)
            : this()
        {
            this.PlayerTowerList = playerTowerList;
            this.EnemyTowerList = enemyTowerList;
            
            this.TowerHealth = towerHealth;
            this.PlacementRange = placementRange;
            this.GoldOnKill = goldOnKill;
        }

        /**
         * We only save player towers.
         * We also save the placement range and the gold on kill.
         */
        public XElement ToXElement()
        {
            XElement towerOptions = new XElement("TowerPlacementOptions");
            towerOptions.Add(new XElement("PlacementRange", PlacementRange));
            towerOptions.Add(new XElement("GoldOnKill", GoldOnKill));

            // A null PlayerTowerList throws here; an empty list writes only the placement range
            // and the gold on kill.
            foreach (Vector2 loc in PlayerTowerList)
            {
                XElement tower = new XElement("Tower");
                tower.Add(new XElement("Xpos", loc.X));
                // Y is negated as in CityOptions, so (4, 12) is saved as Ypos -12.
                tower.Add(new XElement("Ypos", -loc.Y));
                // Every tower is written with the same shared TowerHealth.
                tower.Add(new XElement("Health", TowerHealth));
                towerOptions.Add(tower);
            }

            return towerOptions;
        }
    }

    public struct TowerInfo
    {
        public Vector2 Position { get; set; }
        public float MaxHealth { get; set; }

        public TowerInfo(Vector2 position, float maxHealth)
            : this()
        {
            this.Position = position;
            this.MaxHealth = maxHealth;
        }

        public XElement ToXElement()
        {
            XElement tower = new XElement("Tower");
            tower.Add(new XElement("Xpos", Position.X));
            // TowerInfo writes Y without negating it and writes health as a float. Its Tower
            // element therefore differs from the one TowerOptions writes for the same position.
            tower.Add(new XElement("Ypos", Position.Y));
            tower.Add(new XElement("Health", MaxHealth));
            return tower;
        }
    }
}
