/*
 * Two unit modifiers, each built either from explicit values or from a ModifierInfo whose Duration
 * is in seconds. FearModifier is never persistent and raises the unit's Fears count while active.
 * AbilityDamageModifier changes nothing on add or remove; it only carries a value and an ability
 * name, taken from the info's Tag, for callers to read.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
     class FearModifier : UnitModifier
    {
        public FearModifier(UnitModel unit, TimeSpan duration)
            : base(unit, duration, false)
        {
        }

        public FearModifier(UnitModel unit, ModifierInfo info)
            : this(unit, TimeSpan.FromSeconds(info.Duration))
        {

        }

        protected override void OnAdd()
        {
            base.OnAdd();

            // Fears is a counter, so fears stack: two active fear modifiers raise it by 2, and
            // removing one lowers it by only 1.
            unit.Fears += 1;
        }

        protected override void OnRemove()
        {
            base.OnRemove();

            unit.Fears -= 1;
        }
    }

    class AbilityDamageModifier : UnitModifier
    {
        float value;
        string ability;
        public AbilityDamageModifier(UnitModel unit, TimeSpan duration, float value, string ability, bool persistent)
            : base(unit, duration, persistent)
        {
            this.value = value;
            this.ability = ability;
        }

        public AbilityDamageModifier(UnitModel unit, ModifierInfo info)
            : this(unit, TimeSpan.FromSeconds(info.Duration), info.Value, info.Tag, info.Persistent)
        {
        }

        public float Value { get { return value; } }
        public string Ability { get { return ability; } }

        protected override void OnAdd()
        {
            base.OnAdd();
        }

        protected override void OnRemove()
        {
            base.OnRemove();
        }
    }
}
