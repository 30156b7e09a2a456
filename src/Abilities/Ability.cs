using System;

namespace PoniesVsDragons.Abilities {
    abstract class Ability {
        protected TimeSpan timeToUse;

        public abstract String Name { get; }
        public abstract TimeSpan Cooldown { get; }
        public abstract TimeSpan TimeToUse { get; }
        public abstract String SpriteName { get; }

        public abstract void Activate(UnitModel activator, ModelManager modelManager);
        public abstract void Activate(UnitModel activator, UnitModel target, ModelManager modelManager);

        public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime) {
            timeToUse -= gameTime.ElapsedGameTime;
        }

        public TimeSpan AdjustedTimeToUse(UnitModel activator) {
            TimeSpan adjustedTimeToUse = new TimeSpan();
            int activatorCooldownAdjustment = activator.CooldownAdjustment;
            TimeSpan timeSpanCooldownAdjustment = new TimeSpan(0, 0, 0, 0, Math.Abs(activatorCooldownAdjustment));
            if (activatorCooldownAdjustment > 0) {
                adjustedTimeToUse = Cooldown.Add(timeSpanCooldownAdjustment);
            } else if (Cooldown > timeSpanCooldownAdjustment) {
                adjustedTimeToUse = Cooldown.Subtract(timeSpanCooldownAdjustment);
            } else {
                adjustedTimeToUse = TimeSpan.Zero;
            }
            return adjustedTimeToUse;
        }
    }
}
