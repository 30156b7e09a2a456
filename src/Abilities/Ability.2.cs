/*
 * Base for unit abilities: subclasses supply the cooldown, name and sprite, and implement
 * activation with or without a target. The shared timeToUse holds the remaining cooldown, which
 * Update counts down to zero.
 */
using System;
using Microsoft.Xna.Framework;
using PoniesVsDragons.Abilities;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.Abilities
{
    public abstract class Ability
    {
        public abstract TimeSpan Cooldown { get; }
        protected TimeSpan timeToUse;
        public abstract TimeSpan TimeToUse { get; }

        public abstract string Name { get; }
        public abstract string SpriteName { get; }
        /// <summary>
        /// Divides the cooldown by the activator's ability speed: a 10 second cooldown at speed 2
        /// gives 5 seconds.
        /// </summary>
        protected TimeSpan AdjustedTimeToUse(UnitModel activator)
        {
            return TimeSpan.FromSeconds(Cooldown.TotalSeconds / (activator.AbilitySpeed));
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
