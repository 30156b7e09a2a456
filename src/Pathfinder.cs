/*
 * Picks the next point a unit should head for, so that it enters or leaves either main base area
 * through a fixed waypoint instead of cutting straight across. Only X and Z are used, truncated to
 * integers, with each rectangle's X/Y standing for world X/Z. Exit checks run before entry checks,
 * so a unit in one base bound for the other first heads to its own base's waypoint.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PoniesVsDragons
{
    static class Pathfinder
    {
        static Rectangle MAIN_CITY_AREA_1 = new Rectangle(1500, -4000, 2500, 2500);
        static Rectangle MAIN_CITY_AREA_2 = new Rectangle(-4000, 1500, 2500, 2500);
        static Rectangle CENTER_AREA = new Rectangle(-2000, -2000, 4000, 4000);
        static Rectangle OUTER_AREA_1 = new Rectangle(-1500, -1500, 4000, 4000);
        static Rectangle OUTER_AREA_2 = new Rectangle(-4000, -4000, 5500, 5500);
        static Vector3 WAYPOINT_1 = new Vector3(1500, 0, -1500);
        static Vector3 WAYPOINT_2 = new Vector3(-1500, 0, 1500);
        static Vector3 WAYPOINT_3 = new Vector3(2500, 0, -2500);
        static Vector3 WAYPOINT_4 = new Vector3(-2500, 0, 2500);

        public static Vector3 GetMovementPoint(Vector3 position, Vector3 target)
        {
            Point pos = new Point((int)position.X, (int)position.Z);
            Point tar = new Point((int)target.X, (int)target.Z);

            // Example: position (3000, 0, -3000) with target (0, 0, 0) lies in area 1 and outside
            // the centre, and the target is not in area 1, so WAYPOINT_1 is returned.
            if (MAIN_CITY_AREA_1.Contains(pos) && !CENTER_AREA.Contains(pos) && !MAIN_CITY_AREA_1.Contains(tar))
                return WAYPOINT_1;
            if (MAIN_CITY_AREA_2.Contains(pos) && !CENTER_AREA.Contains(pos) && !MAIN_CITY_AREA_2.Contains(tar))
                return WAYPOINT_2;
            if (MAIN_CITY_AREA_1.Contains(tar) && !CENTER_AREA.Contains(tar) && !MAIN_CITY_AREA_1.Contains(pos))
                return WAYPOINT_3;
            if (MAIN_CITY_AREA_2.Contains(tar) && !CENTER_AREA.Contains(tar) && !MAIN_CITY_AREA_2.Contains(pos))
                return WAYPOINT_4;

            // When no base is being entered or left, the unit goes straight to its target.
            return target;
        }
    }
}
