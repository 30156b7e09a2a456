/*
 * Holds scene clutter counts and map dimensions, and writes them to a SceneOptions XML element.
 * Half the width and half the height are computed once in the constructor. The corner properties
 * use them to place the map on the ground plane, with width along X, height along Z and Y at 0.
 */
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public struct SceneOptions
    {
        public int NumberOfTrees { get; private set; }
        public int NumberOfPlants { get; private set; }
        public float ClutterRadius { get; private set; }

        public int MapWidth { get; private set; }
        public int MapHeight { get; private set; }

        /// <summary>
        /// Set only by the constructor, so a default struct has zero halves and all four corners at
        /// the origin.
        /// </summary>
        private int halfWidth;
        private int halfHeight;
        public int MapHalfWidth { get { return halfWidth; } }
        public int MapHalfHeight { get { return halfHeight; } } 

        public Vector3 MapTopLeftCorner
        {
            get
            {
                // Top-left is at positive X and positive Z, so left to right runs toward negative
                // X. For a 100 by 60 map this gives (50, 0, 30), and top-right is (-50, 0, 30).
                return new Vector3(halfWidth, 0, halfHeight);
            }
        }

        public Vector3 MapTopRightCorner
        {
            get
            {
                return new Vector3(-halfWidth, 0, halfHeight);
            }
        }

        public Vector3 MapBottomLeftCorner
        {
            get
            {
                return new Vector3(halfWidth, 0, -halfHeight);
            }
        }

        public Vector3 MapBottomRightCorner
        {
            get
            {
                return new Vector3(-halfWidth, 0, -halfHeight);
            }
        }

        public SceneOptions(int numberOfTrees, int numberOfPlants, float clutterRadius, int mapWidth, int mapHeight)
            : this()
        {
            this.NumberOfTrees = numberOfTrees;
            this.NumberOfPlants = numberOfPlants;
            this.ClutterRadius = clutterRadius;
            this.MapWidth = mapWidth;
            this.MapHeight = mapHeight;

            // Integer division truncates, so a width of 101 gives a half of 50 and the corners
            // span 100 units, not 101.
            this.halfWidth = mapWidth / 2;
            this.halfHeight = mapHeight / 2;
        }

        public XElement ToXElement()
        {
            XElement sceneOptions = new XElement("SceneOptions");
            sceneOptions.Add(new XElement("NumberOfTrees", NumberOfTrees));
            sceneOptions.Add(new XElement("NumberOfPlants", NumberOfPlants));
            sceneOptions.Add(new XElement("ClutterRadius", ClutterRadius));

            // Only the full width and height are written, because the constructor recomputes the
            // halves from them.
            XElement mapProperties = new XElement("MapProperties");
            mapProperties.Add(new XElement("Width", MapWidth));
            mapProperties.Add(new XElement("Height", MapHeight));

            sceneOptions.Add(mapProperties);

            return sceneOptions;
        }
    }
}
