/*
 * Changes health continuously for the modifier's duration. healthDelta is a rate per second,
 * scaled each Update by the elapsed time, so -10 over a 0.016 s frame removes 0.16 health.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    class OvertimeHealthModifier : UnitModifier
    {
        private TimeSpan timeUntilNextChange = TimeSpan.Zero;
        private float healthDelta;

        public OvertimeHealthModifier(UnitModel unit, TimeSpan duration, float healthDelta, bool persistent = false) : base(unit, duration, persistent)
        {
            this.healthDelta = healthDelta;
        }

        public OvertimeHealthModifier(UnitModel unit, ModifierInfo info) : this(unit, TimeSpan.FromSeconds(info.Duration), info.Value, info.Persistent) { }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Runs after base.Update on every call, so a frame's change scales with the length of
            // that frame.
            unit.Health += healthDelta * (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public float HealthDelta
        {
            get { return healthDelta; }
        }
    }
}
