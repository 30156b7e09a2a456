using System;
using Microsoft.Xna.Framework;
using PoniesVsDragons.ParticleEngine;

using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.Linq;

namespace PoniesVsDragons.Abilities
{
    /// <summary>
    /// An ability that modifies the ability damage of all enemy creeps.
    /// </summary>
    class Antimorale : Ability
    {
        #region Constructor
        /// <summary>
        /// Creates a new antimorale ability.
        /// </summary>
        public Antimorale()
            : base()
        {
            timeToUse = TimeSpan.Zero;
        }
        #endregion

        #region Ability Properties
        public override string Name
        {
            get { return "antimorale"; }
        }

        public override TimeSpan Cooldown
        {
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[this.Name].Cooldown); }
        }

        public override TimeSpan TimeToUse
        {
            get { return timeToUse; }
        }

        public override string SpriteName
        {
            get { return OptionManager.GetInstance().Abilities[this.Name].SpriteName; }
        }
        #endregion

        /// <summary>
        /// Updates the ability.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Activates the ability for the UnitModel in a Creep or Tower form.
        /// </summary>
        /// <param name="activator">The activating tower.</param>
        /// <param name="modelManager">The model manager.</param>
        public override void Activate(UnitModel activator, ModelManager modelManager)
        {
            AbilityInfo AbilityData = OptionManager.GetInstance().Abilities[this.Name];

            if (timeToUse <= TimeSpan.Zero)
            {
                this.timeToUse = this.Cooldown;

                foreach (Creep enemy in modelManager.Creeps.Where(c => c.Owner != activator.Owner))
                {
                    foreach (Ability a in enemy.Abilities.Values)
                    {
                        enemy.AddModifier(new AbilityDamageModifier(enemy, TimeSpan.FromSeconds(AbilityData.Cooldown), AbilityData.Modifiers[0].Value,
                            a.Name, false));
                    }
                }
            }
        }

        /// <summary>
        /// This is the same as the above, used simply to meet the inherited method.
        /// </summary>
        /// <param name="activator">The activator</param>
        /// <param name="target">The target</param>
        /// <param name="modelManager">The model manager</param>
        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            Activate(activator, modelManager);
        }
    }
}
