/*
 * Holds creep health and move speed and writes them as Health and MoveSpeed child elements of a
 * CreepOptions element.
 */
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public class CreepOptions
    {
        public int CreepHealth { get; set; }

        public float CreepSpeed { get; set; }

        public CreepOptions(int health, float speed)
        {
            this.CreepHealth = health;
            this.CreepSpeed = speed;
        }

        public XElement ToXElement()
        {
            var creepNode = new XElement("CreepOptions");

            creepNode.Add(new XElement("Health", CreepHealth));
            creepNode.Add(new XElement("MoveSpeed", CreepSpeed));

            return creepNode;
        }
    }
}
