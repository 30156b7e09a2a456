/*
 * Two unit modifiers: a stun that counts itself into the unit's Stuns while it is applied, and a
 * respawn modifier that only stores a respawn delta, taken from ModifierInfo.Value, for other code
 * to read.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    class StunModifier : UnitModifier
    {
        public StunModifier(UnitModel unit, TimeSpan duration) : base(unit, duration, false)
        {
        }
        /// <summary>
        /// The Duration in ModifierInfo is taken as seconds.
        /// </summary>
        public StunModifier(UnitModel unit, ModifierInfo info)
            : this(unit, TimeSpan.FromSeconds(info.Duration))
        {
        }
        protected override void OnAdd()
        {
            base.OnAdd();
            // A counter rather than a flag lets stuns overlap: two active stuns give 2, and
            // removing one leaves 1.
            unit.Stuns += 1;
        }

        protected override void OnRemove()
        {
            base.OnRemove();
            unit.Stuns -= 1;
        }


    }

    class RespawnModifier : UnitModifier
    {
        float respawnDelta;
        public RespawnModifier(UnitModel unit, TimeSpan duration, float respawnDelta, bool persistent = true)
            : base(unit, duration, persistent)
        {
            this.respawnDelta = respawnDelta;
        }
        public RespawnModifier(UnitModel unit, ModifierInfo info)
            : this(unit, TimeSpan.FromSeconds(info.Duration), info.Value, info.Persistent)
        {
        }

        public float RespawnDelta { get { return respawnDelta; } }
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
