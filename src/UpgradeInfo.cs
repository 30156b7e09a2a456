/*
 * Holds one upgrade's definition: its faction, display text, cost, ability, target unit type,
 * child upgrade names and a list of ModifierInfo entries. It is filled either by parsing an XML
 * upgrade element through OptionManager helpers or by copying another UpgradeInfo. ToString
 * renders it as multi-line text. The Modifiers and Children lists are created on first read, so
 * callers never get null from them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace PoniesVsDragons
{
     public class UpgradeInfo
    {
        public Faction Faction { get; set; }
        public bool Purchased { get; set; }
        public string SpriteName { get; set; }
        public string Ability { get; set; }
        public Type UnitType { get; set; }
        private List<ModifierInfo> modifiers;
        public List<ModifierInfo> Modifiers {
            get
            {
 	            // Because of this lazy creation, the copy constructor can call AddRange on a fresh
 	            // instance without allocating the list first.
 	            if (modifiers == null) {
                    modifiers = new List<ModifierInfo>();
                }
                return modifiers;
            }
            private set {
                modifiers = value;
            }
        }
        private List<String> children;
        public List<String> Children {
            get {
                if (children == null) {
                    children = new List<String>();
                }
                return children;
            }
            private set {
                children = value;
            }
        }
        public String Name { get; set; }
        public string Description { get; set; }
        public int Cost { get; set; }
    
        public UpgradeInfo(XElement upgrade)
        {
            LoadUpgradeOptions(upgrade);
        }

        public UpgradeInfo(UpgradeInfo sourceUpgradeInfo) 
        {
            Faction = sourceUpgradeInfo.Faction;
            Purchased = sourceUpgradeInfo.Purchased;
            SpriteName = sourceUpgradeInfo.SpriteName;
            UnitType = sourceUpgradeInfo.UnitType;
            // The new instance gets its own list holding the same ModifierInfo objects, so adding
            // to it leaves the source's list unchanged while the entries themselves are shared.
            Modifiers.AddRange(sourceUpgradeInfo.Modifiers);
            Name = sourceUpgradeInfo.Name;
            Description = sourceUpgradeInfo.Description;
            Cost = sourceUpgradeInfo.Cost;
            Ability = sourceUpgradeInfo.Ability;
            // Unlike Modifiers, Children is assigned the source's list itself, so both instances
            // share one list and a child added to either appears in both.
            Children = sourceUpgradeInfo.Children;
        }

        private void LoadUpgradeOptions(XElement upgradeOptions) 
        {
            // The race attribute must exist or reading Value throws. Any value other than exactly
            // Pony or Dragon, including different casing, maps to Faction.NONE.
            string faction = upgradeOptions.Attribute("race").Value;
            
            if (faction == "Pony")
            {
                Faction = Faction.PONY;
            }
            else if (faction == "Dragon")
            {
                Faction = Faction.DRAGON;
            }
            else 
            {
                Faction = Faction.NONE;
            }

            Name = OptionManager.StringForElement(upgradeOptions, "Name");
            Description = OptionManager.StringForElement(upgradeOptions, "Description");
            SpriteName = OptionManager.StringForElement(upgradeOptions, "SpriteName");

            string unitType = OptionManager.StringForElement(upgradeOptions, "Type");
            // Any other Type string leaves UnitType null, since the switch has no default case.
            switch (unitType)
            {
                case "Tower" :
                    UnitType = typeof(Tower);
                    break;
                case "Hero" :
                    UnitType = typeof(Hero);
                    break;
                case "Creep" :
                    UnitType = typeof(Creep);
                    break;
                case "City" :
                    UnitType = typeof(City);
                    break;
            }

            Cost = OptionManager.IntegerForElement(upgradeOptions, "Cost");
            Ability = OptionManager.StringForElement(upgradeOptions, "Ability");

            // Each Child element adds its text in document order, and duplicates are kept.
            foreach (XElement c in upgradeOptions.Elements("Child")) {
                Children.Add(c.Value);
            }

            foreach (XElement modifier in upgradeOptions.Elements("Modifier"))
            {

                ModifierInfo info = new ModifierInfo(modifier);
                Modifiers.Add(info);

            }
        } // End LoadUpgradeOptions


        public override String ToString()
        {
            string description = "";
            
            description = description + "Name: " + Name + "\n";
            description = description + "Description: " + Description + "\n";
            description = description + "Faction: " + Faction + "\n";
            description = description + "Cost: " + Cost + "\n";
            description = description + "Ability: " + Ability + "\n";
            // The XML loader never sets Purchased, so a parsed upgrade prints False here.
            // SpriteName and UnitType are not printed at all.
            description = description + "Purchased? " + Purchased + "\n";

            description += "Children:\n";
            foreach (String child in Children) {
                description += "\t" + child + "\n";
            }

            description += "Modifiers: \n";
            foreach (ModifierInfo effect in Modifiers)
            {
                // Each modifier is written through its own string conversion, one per line,
                // without the tab that children get.
                description = description + effect + "\n";
            }

            return description;
        }
    }
}
