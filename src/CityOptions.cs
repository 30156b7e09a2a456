/*
 * Holds city placement settings for both sides and writes part of them to a CityPlacementOptions
 * XML element. The constructor keeps the given lists by reference, so later changes to those lists
 * appear in ToXElement output. Only the player cities are written; enemy locations stay in memory.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public struct CityOptions
    {
        public Vector2 PlayerMainLocation { get; set; }
        public List<Vector2> PlayerAncillaryList { get; private set; }

        public Vector2 EnemyMainLocation { get; set; }
        public List<Vector2> EnemyAncillaryList { get; private set; }

        public int MainCityHealth { get; set; }
        public int AncillaryCityHealth { get; set; }

        public int GoldOnKill { get; set; }

        /// <summary>
        /// The this() call zeroes every field first, which a struct constructor needs before it can
        /// assign auto-properties.
        /// </summary>
        public CityOptions(Vector2 playerMainLocation, List<Vector2> playerAncillaryList, Vector2 enemyMainLocation,
                           List<Vector2> enemyAncillaryList, int mainHealth, int ancillaryHealth, int goldOnKill)
            : this()
        {
            this.PlayerMainLocation = playerMainLocation;
            this.PlayerAncillaryList = playerAncillaryList;

            this.EnemyMainLocation = enemyMainLocation;
            this.EnemyAncillaryList = enemyAncillaryList;

            this.MainCityHealth = mainHealth;
            this.AncillaryCityHealth = ancillaryHealth;

            this.GoldOnKill = goldOnKill;
        }

        /**
         * For ancillary cities, we only save the player cities.
         */

        public XElement ToXElement()
        {
            XElement cityOptions = new XElement("CityPlacementOptions");
            cityOptions.Add(new XElement("GoldOnKill", GoldOnKill));

            XElement mainCity = new XElement("MainCity");
            mainCity.Add(new XElement("Xpos", PlayerMainLocation.X));
            // Y is written negated, so a location of (10, 30) is saved as Xpos 10 and Ypos -30;
            // reading it back needs the sign flipped again.
            mainCity.Add(new XElement("Ypos", -PlayerMainLocation.Y));
            mainCity.Add(new XElement("Health", MainCityHealth));
            
            cityOptions.Add(mainCity);

            // A null PlayerAncillaryList, as in a default struct, throws here; an empty list
            // writes no AncillaryCity elements.
            foreach (Vector2 loc in PlayerAncillaryList)
            {
                XElement ancillaryCity = new XElement("AncillaryCity");
                ancillaryCity.Add(new XElement("Xpos", loc.X));
                ancillaryCity.Add(new XElement("Ypos", -loc.Y));
                // Every ancillary city is written with the same shared AncillaryCityHealth.
                ancillaryCity.Add(new XElement("Health", AncillaryCityHealth));
                cityOptions.Add(ancillaryCity);
            }

            return cityOptions;
        }
    }
}
