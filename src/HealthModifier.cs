/*
 * Applies a one-shot health change. The base gets zero duration and persistent false, and OnAdd
 * adds healthDelta to the unit's Health once, writing the amount to the game console.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    class HealthModifier : UnitModifier
    {
        float healthDelta;

        public HealthModifier(UnitModel unit, float healthDelta) : base(unit, TimeSpan.Zero, false)
        {
            this.healthDelta = healthDelta;
        }

        public HealthModifier(UnitModel unit, ModifierInfo info) : base(unit, TimeSpan.Zero, false)
        {
            // "Damage" becomes a negative delta and "Heal" a positive one; any other Type leaves
            // healthDelta at 0.
            if (info.Type == "Damage")
            {
                healthDelta = -info.Value;
            }
            else if (info.Type == "Heal")
            {
                healthDelta = info.Value;
            }
        }

        protected override void OnAdd()
        {
            base.OnAdd();
            unit.ModelManager.Game.Console.WriteLine(healthDelta + " healthDelta done to " + unit);
            unit.Health += healthDelta;
        }
    }
}
