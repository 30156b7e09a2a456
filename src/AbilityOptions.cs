/*
 * Loads ability definitions from XML into an AbilityOptions struct and writes them back out. The
 * constructor passes the given node to LoadAbilityOptions. That method turns each Ability child
 * into an AbilityInfo, fills its sound and taunt maps from race-tagged elements, builds one
 * ModifierInfo per Modifier child, and files the result under its lowercased name. ToXElement on
 * each of the three types emits the element and attribute names the loader reads, so its output
 * can be fed back into the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PoniesVsDragons
{
    public struct AbilityOptions
    {
        /// <summary>
        /// Keyed by the ability name in lower case. Because AbilityOptions is a struct, copies of
        /// it still share this one dictionary instance.
        /// </summary>
        public Dictionary<string, AbilityInfo> Abilities { get; set; }

        /// <summary>
        /// The : this() call zero-initializes the struct, which C#'s struct constructor rules need
        /// before LoadAbilityOptions can be called on this.
        /// </summary>
        public AbilityOptions(XElement abilityNode) : this()
        {
            Abilities = new Dictionary<string, AbilityInfo>();
            LoadAbilityOptions(abilityNode);
        }

        /// <summary>
        /// Each Ability element must carry race and type attributes; if one is missing, Attribute
        /// returns null and .Value throws. Two abilities whose names match ignoring case collide on
        /// the lowercased key, so Dictionary.Add throws ArgumentException out of the constructor.
        /// </summary>
        private void LoadAbilityOptions(XElement abilityNode)
        {

            foreach (XElement node in abilityNode.Elements("Ability"))
            {
                var abilityInfo = new AbilityInfo();

                // name
                abilityInfo.Name = OptionManager.StringForElement(node, "Name");
                // race
                abilityInfo.Race = node.Attribute("race").Value;
                // type
                abilityInfo.Type = node.Attribute("type").Value;
                // cd
                abilityInfo.Cooldown = OptionManager.FloatForElement(node, "Cooldown");

                // sprite
                abilityInfo.SpriteName = OptionManager.StringForElement(node, "SpriteName");
                // sound
                var sounds = node.Elements("Sound");
                foreach (var sound in sounds)
                {
                    // Keyed by the lowercased race attribute, e.g. race="Pony" is stored under
                    // "pony". A second Sound with the same race in one ability throws on Add.
                    // SoundName creates its dictionary on first access, so no null check is needed
                    // here.
                    abilityInfo.SoundName.Add(sound.Attribute("race").Value.ToLower(), sound.Value);
                }

                //  taunt
                var taunts = node.Elements("Taunt");
                foreach (var taunt in taunts)
                {
                    // Same rule as sounds: the race key is lowercased, and duplicates throw.
                    abilityInfo.TauntName.Add(taunt.Attribute("race").Value.ToLower(), taunt.Value);
                }

                // range
                abilityInfo.Range = OptionManager.FloatForElement(node, "Range");
                // spread
                abilityInfo.Spread = OptionManager.FloatForElement(node, "Spread");
                // speed
                abilityInfo.Speed = OptionManager.FloatForElement(node, "Speed");
                // quantity
                abilityInfo.Quantity = OptionManager.IntegerForElement(node, "Quantity");

                // modifiers
                var modifiers = node.Elements("Modifier");
                // Modifiers are added in document order.
                foreach (var modifier in modifiers)
                {
                    var modifierInfo = new ModifierInfo(modifier);
                    abilityInfo.Modifiers.Add(modifierInfo);
                }

                // The key is lowercased, so lookups must lowercase too; AbilityInfo.Name keeps its
                // original casing.
                Abilities.Add(abilityInfo.Name.ToLower(), abilityInfo);
            }
        }

        /// <summary>
        /// Emits one Ability element per entry under an AbilityOptions root. Keys are not written,
        /// because the loader rebuilds them from each Name.
        /// </summary>
        public XElement ToXElement()
        {
            var element = new XElement("AbilityOptions");

            foreach (var abilityInfo in Abilities.Values)
            {
                element.Add(abilityInfo.ToXElement());
            }

            return element;

        }
    }

    /// <summary>
    /// Mutable holder for one ability's settings. Its collection properties create an empty
    /// collection on first get, so they never return null, even after being set to null.
    /// </summary>
    public class AbilityInfo
    {
        private Dictionary<string, string> soundNames;
        private Dictionary<string, string> tauntNames;
        private List<ModifierInfo> modifiers;

        public List<ModifierInfo> Modifiers { get {
            if(modifiers == null)
            {
                modifiers = new List<ModifierInfo>();
            }
            return modifiers;
        } set {
            modifiers = value;
        } 
        }

        public string Race { get; set; }

        public string Type { get; set; }


        public string Name { get; set; }

        public float Cooldown { get; set; }

        public string SpriteName { get; set; }

        public Dictionary<string, string> SoundName
        {
            get
            {
                if(soundNames == null)
                {
                    soundNames = new Dictionary<string, string>();
                }
                return soundNames;
            }
            set
            {
                soundNames = value;
            }
        }

        public Dictionary<string, string> TauntName
        {
            get
            {
                if(tauntNames == null)
                {
                    tauntNames = new Dictionary<string, string>();
                }
                return tauntNames;
            }
            set
            {
                tauntNames = value;
            }
        }

        public float Range { get; set; }

        public float Spread { get; set; }

        public float Speed { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Race and type become attributes and everything else becomes child elements, matching
        /// what LoadAbilityOptions reads. Sounds and taunts are written as one element per race
        /// key, so after a load their race attributes come out lowercased.
        /// </summary>
        public XElement ToXElement()
        {
            var element = new XElement("Ability");
            element.SetAttributeValue("race", Race);
            element.SetAttributeValue("type", Type);
            element.Add(new XElement("Name", Name));
            element.Add(new XElement("Cooldown", Cooldown));
            element.Add(new XElement("SpriteName", SpriteName));
            foreach (var k in SoundName.Keys)
            {
                var sound = new XElement("Sound");
                sound.SetAttributeValue("race", k);
                sound.SetValue(SoundName[k]);
                element.Add(sound);
            }
            foreach (var k in TauntName.Keys)
            {
                var taunt = new XElement("Taunt");
                taunt.SetAttributeValue("race", k);
                taunt.SetValue(TauntName[k]);
                element.Add(taunt);
            }
            element.Add(new XElement("Range", Range));
            element.Add(new XElement("Spread", Spread));
            element.Add(new XElement("Speed", Speed));
            element.Add(new XElement("Quantity", Quantity));

            foreach (var m in Modifiers)
            {
                element.Add(m.ToXElement());
            }

            return element;
        }

        /// <summary>
        /// Builds a multi-line text summary and appends each modifier's own ToString on its own
        /// line.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            s += ("Ability: " + Name + "\n");
            s += ("Race: " + Race + "\n");
            s += ("Cooldown: " + Cooldown + "\n");
            s += ("Range: " + Range + "\n");
            s += ("Speed: " + Speed + "\n");
            s += "Modifiers:\n";
            foreach (ModifierInfo m in Modifiers)
            {
                s += (m + "\n");
            }
            return s;
        }
    }

    /// <summary>
    /// One modifier definition. Type comes from the type attribute and the rest from child
    /// elements. AbilityDamageModifier passes Tag on as the name of the ability it targets.
    /// </summary>
    public class ModifierInfo
    {
        public string Type { get; set; }
        public float Duration { get; set; }
        public float Value { get; set; }
        public bool Persistent { get; set; }
        public string Tag { get; set; }

        public ModifierInfo(XElement modifier)
        {
            Type = modifier.Attribute("type").Value;
            Duration = OptionManager.FloatForElement(modifier, "Duration");
            Value = OptionManager.FloatForElement(modifier, "Value");
            Persistent = OptionManager.BooleanForElement(modifier, "Persistent");
            Tag = OptionManager.StringForElement(modifier, "Tag");
        }

        public ModifierInfo(string type, float duration, float value, bool persistent, string tag)
        {
            Type = type;
            Duration = duration;
            Value = value;
            Persistent = persistent;
            Tag = tag;
        }

        /// <summary>
        /// Mirrors the XML constructor's layout, so that constructor can read this element back.
        /// </summary>
        public XElement ToXElement()
        {
            var element = new XElement("Modifier");
            element.SetAttributeValue("type", Type);
            element.Add(new XElement("Duration", Duration));
            element.Add(new XElement("Value", Value));
            element.Add(new XElement("Persistent", Persistent));
            element.Add(new XElement("Tag", Tag));
            return element;
        }

        public override string ToString()
        {
            return String.Format("Type: {0}\n\tDuration {1}\n\tValue {2}\n\tPersistent {3}\n\tTag {4}", Type, Duration, Value, Persistent, Tag);
        }
    }


}
