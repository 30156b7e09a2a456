/*
 * Scales a unit's maximum health by a factor when added and divides it back out when removed.
 * Current health is scaled by the same factor, so the unit keeps its health fraction.
 */
using System;

namespace PoniesVsDragons
{
    class MaxHealthModifier : UnitModifier
    {
        private float healthFactor;

        public MaxHealthModifier(UnitModel unit, float healthFactor)
            : base(unit, TimeSpan.Zero, true)
        {
            this.healthFactor = healthFactor;
        }

        public MaxHealthModifier(UnitModel unit, ModifierInfo info)
            : base(unit, TimeSpan.Zero, true)
        {
            this.healthFactor = info.Value;
        }

        protected override void OnAdd()
        {
            base.OnAdd();

            // Maximum health is rounded but current health is not. Example: max 100, health 80,
            // factor 1.5 gives max 150 and health 120.
            unit.MaxHealth = (int)Math.Round(unit.MaxHealth * healthFactor);
            unit.Health = unit.Health * healthFactor;
        }

        protected override void OnRemove()
        {
            base.OnRemove();

            unit.MaxHealth = (int)Math.Round(unit.MaxHealth / healthFactor);
            unit.Health = unit.Health / healthFactor;
        }
    }
}
