/*
 * Base for timed effects on a unit. On the first Update, OnAdd runs once; then, unless the
 * modifier is persistent, Update counts the duration down and calls Expire at zero. Expire runs
 * OnRemove at most once and marks the modifier dead. CooldownModifier only stores a cooldown
 * delta, exposed through CooldownDelta, and its hooks add nothing to the base.
 */
using System;

namespace PoniesVsDragons {
    abstract class UnitModifier {
        protected UnitModel unit;
        private TimeSpan duration;
        private bool persistent;
        private bool isAdded;
        private bool isDead;

        public UnitModifier(UnitModel unit, TimeSpan duration, bool persistent = false) {
            this.unit = unit;
            this.duration = duration;
            this.persistent = persistent;
        }

        /// <summary>
        /// OnAdd is deferred to the first Update rather than run in the constructor.
        /// </summary>
        public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime) {
            if (!isAdded) {
                OnAdd();
                isAdded = true;
            }

            if (!persistent) {
                duration -= gameTime.ElapsedGameTime;
                // For example, a 2-second duration with 16 ms frames expires on the 125th update.
                // Later updates keep counting down, but Expire does nothing once dead.
                if (duration <= TimeSpan.Zero) {
                    Expire();
                }
            }
        }

        public void Expire() {
            // This guard stops repeated calls from running OnRemove twice.
            if (!isDead) {
                OnRemove();
                isDead = true;
            }
        }

        protected virtual void OnAdd() { }

        protected virtual void OnRemove() { }

        public bool IsDead {
            get {
                return isDead;
            }
        }
    }


    class CooldownModifier : UnitModifier {

        float cooldownDelta;

        /// <summary>
        /// Unlike the base class, this constructor defaults to persistent, so a modifier made with
        /// it never expires by time unless told otherwise.
        /// </summary>
        public CooldownModifier(UnitModel unit, TimeSpan duration, float cooldownDelta, bool persistent = true) : base(unit, duration, persistent) {
            this.cooldownDelta = cooldownDelta;
        }

        /// <summary>
        /// Builds a modifier from configured info, converting the duration from seconds.
        /// </summary>
        public CooldownModifier(UnitModel unit, ModifierInfo info) : this(unit, TimeSpan.FromSeconds(info.Duration), info.Value, info.Persistent){
        }

        public float CooldownDelta {
            get { return cooldownDelta; }
        }

        protected override void OnAdd() {
            base.OnAdd();
        }

        protected override void OnRemove() {
            base.OnRemove();
        }



    }
}
