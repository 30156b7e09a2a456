/*
 * Implements a roar ability. Activating it while it is ready plays a faction-specific sound and
 * taunt at the activator's position. It then applies the configured modifiers to every hero and
 * creep owned by someone else that lies within the configured range, and starts a one-second
 * particle effect. All settings are looked up in the option manager's ability table under the key
 * "roar". The targeted overload ignores its target and does the same thing.
 */
using System;
using PoniesVsDragons.ParticleEngine;
using Microsoft.Xna.Framework;
using PoniesVsDragons.CollisionDetection;

namespace PoniesVsDragons.Abilities
{
    class Roar : Ability
    {
        private AudioManager audioManager;

        public Roar() {
            // Starting at zero lets the first Activate pass the readiness check straight away.
            this.timeToUse = TimeSpan.Zero;
            this.audioManager = AudioManager.GetInstance();
        }

        #region Public Properties

        public override string Name
        {
            get { return "roar"; }
        }
        public override TimeSpan Cooldown
        {
            // The cooldown is read again from the options on every access and is given there in
            // seconds.
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[this.Name].Cooldown); }
        }

        public override TimeSpan TimeToUse
        {
            get { return this.timeToUse; }
        }

        public override string SpriteName
        {
            get { return OptionManager.GetInstance().Abilities[this.Name].SpriteName; }
        }
        #endregion

        #region Public Methods
        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
          
        }

        public override void Activate(UnitModel activator, ModelManager modelManager)
        {
            AbilityInfo abilityInfo = OptionManager.GetInstance().Abilities[this.Name];
            // A call made while time remains does nothing at all: no sound, no modifiers and no
            // particles.
            if (this.timeToUse <= TimeSpan.Zero) {
                this.timeToUse = this.AdjustedTimeToUse(activator);
                // The owner's faction enum name, lowercased, is the key into both the sound table
                // and the taunt table.
                audioManager.PlaySoundControlled(abilityInfo.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
                audioManager.PlaySoundControlled(abilityInfo.TauntName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
                foreach (Hero hero in modelManager.Heroes) {
                    if (hero.Owner != activator.Owner)
                    {
                        // The distance is measured in full 3D, height included. The test is
                        // strict, so a unit exactly at Range is not affected.
                        if ((hero.Position - activator.Position).Length() < abilityInfo.Range)
                        {
                            hero.AddModifiers(abilityInfo.Modifiers);
                        }
                    }
                }

                foreach (Creep minion in modelManager.Creeps) {
                    if (minion.Owner != activator.Owner)
                    {
                        if ((minion.Position - activator.Position).Length() < abilityInfo.Range)
                        {
                            minion.AddModifiers(abilityInfo.Modifiers);
                        }
                    }
                }
                modelManager.ParticleManager.AddParticleEffects("roar", activator.Position, activator.Facing, 0.0f, TimeSpan.FromSeconds(1));
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            // The target is discarded, so the roar always centres on the activator.
            this.Activate(activator, modelManager);
        }
        #endregion
    }
}
