/*
 * Base for unit abilities: subclasses supply the cooldown, name and sprite, and implement
 * activation with or without a target. The shared timeToUse holds the remaining cooldown, which
 * Update counts down to zero.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.Abilities
{
    abstract class Ability
    {
        public abstract TimeSpan Cooldown { get; }
        protected TimeSpan timeToUse;
        public abstract TimeSpan TimeToUse { get; }

        public abstract string Name { get; }
        public abstract string SpriteName { get; }

        /// <summary>
        /// Adds the activator's cooldown adjustment (milliseconds, negative shortens) to the cooldown,
        /// never going below zero.
        /// </summary>
        public TimeSpan AdjustedTimeToUse(UnitModel activator)
        {
            TimeSpan adjustedTimeToUse = new TimeSpan();
            int activatorCooldownAdjustment = activator.CooldownAdjustment;
            TimeSpan timeSpanCooldownAdjustment = new TimeSpan(0, 0, 0, 0, Math.Abs(activatorCooldownAdjustment));
            if (activatorCooldownAdjustment > 0)
            {
                adjustedTimeToUse = Cooldown.Add(timeSpanCooldownAdjustment);
            }
            else if (Cooldown > timeSpanCooldownAdjustment)
            {
                adjustedTimeToUse = Cooldown.Subtract(timeSpanCooldownAdjustment);
            }
            else
            {
                adjustedTimeToUse = TimeSpan.Zero;
            }
            return adjustedTimeToUse;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (timeToUse >= TimeSpan.Zero)
            {
                timeToUse = timeToUse.Subtract(gameTime.ElapsedGameTime);
                // Overshoot is clamped so the remaining time never goes below zero.
                if (timeToUse < TimeSpan.Zero)
                {
                    timeToUse = TimeSpan.Zero;
                }
            }
        }

        /// <summary>
        /// Activates the ability with no target unit
        /// </summary>
        /// <param name="activator">The Unit Activating the Ability</param>
        public abstract void Activate(UnitModel activator, ModelManager modelManager);
        public abstract void Activate(UnitModel activator, UnitModel target, ModelManager modelManager);
    }
}
