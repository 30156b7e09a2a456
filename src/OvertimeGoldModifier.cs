/*
 * Grants gold over time: on each Update, after the base modifier update runs, a Hero target's Gold
 * rises by goldDelta times the frame's elapsed seconds, so goldDelta is a per-second rate; other
 * units are left untouched.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    class OvertimeGoldModifier : UnitModifier
    {
        private float goldDelta;
        private TimeSpan timeUntilNextChange = TimeSpan.Zero;

        public OvertimeGoldModifier(UnitModel unit, TimeSpan duration, float goldDelta, bool persistent = false) : base(unit, duration, persistent)
        {
            this.goldDelta = goldDelta;
        }

        public OvertimeGoldModifier(UnitModel unit, ModifierInfo info) : this(unit, TimeSpan.FromSeconds(info.Duration), info.Value, info.Persistent) { }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Hero hero = (unit as Hero);
            // Example: a goldDelta of 4 over a 0.25 s frame adds 1 gold.
            if (hero != null) hero.Gold += goldDelta * (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public float GoldDelta
        {
            get
            {
                return goldDelta;
            }
        }
    }
}
