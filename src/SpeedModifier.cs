/*
 * Scales a unit's MaxSpeed for the modifier's lifetime. OnAdd multiplies by speedCoefficient and
 * OnRemove divides by it. A coefficient of 0.5 halves the speed and later doubles it back, and
 * several modifiers compound.
 */
using System;

namespace PoniesVsDragons
{
    class SpeedModifier : UnitModifier
    {
        private float speedCoefficient;

        public SpeedModifier(UnitModel unit, TimeSpan duration, float speedCoefficient, bool persistent = false) : base(unit, duration, persistent)
        {
            this.speedCoefficient = speedCoefficient;
        }

        public SpeedModifier(UnitModel unit, ModifierInfo info) : this(unit, TimeSpan.FromSeconds(info.Duration), info.Value, info.Persistent) { }

        protected override void OnAdd()
        {
            base.OnAdd();
            unit.MaxSpeed *= speedCoefficient;
        }

        protected override void OnRemove()
        {
            base.OnRemove();
            // Dividing undoes the multiply in OnAdd, so a coefficient of zero cannot be undone.
            unit.MaxSpeed /= speedCoefficient;
        }
    }
}
