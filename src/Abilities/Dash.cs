/*
 * When Activate runs off cooldown, Dash resets its countdown through AdjustedTimeToUse and plays
 * the configured sound and taunt for the activator's faction. It then adds the configured
 * modifiers to the activator and starts two particle effects on it. All tuning is read from the
 * OptionManager entry keyed by Name. The targeted Activate overload ignores the target and calls
 * the untargeted one.
 */
using System;
using Microsoft.Xna.Framework;
using PoniesVsDragons;
using PoniesVsDragons.Abilities;

namespace PoniesVsDragons.Abilities {
    class Dash : Ability {

        AudioManager audioManager;
        /// <summary>
        /// Particle effects are attached 50 units above the activator's position.
        /// </summary>
        Vector3 offset = new Vector3(0, 50, 0);

        public Dash()
            : base() {
            // Starting at zero lets the first Activate act at once, because Activate only does
            // anything when timeToUse is zero or less.
            timeToUse = System.TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name {
            get { return "dash"; }
        }

        public override System.TimeSpan Cooldown {
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown); }
        }

        public override System.TimeSpan TimeToUse { get { return timeToUse; } }

        public override string SpriteName {
            get { return OptionManager.GetInstance().Abilities[Name].SpriteName; }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager) {
            // While the countdown is still positive, the call has no effect: no sound, modifiers
            // or particles.
            if (timeToUse <= System.TimeSpan.Zero) {
                timeToUse = AdjustedTimeToUse(activator);

                #region Sound Code
                audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()],
                    activator.Position);

                audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].TauntName[activator.Owner.Faction.ToString().ToLower()],
                   activator.Position);
                #endregion

                activator.AddModifiers(OptionManager.GetInstance().Abilities[Name].Modifiers);
                // Both effects last Modifiers[0].Duration seconds, so the entry needs at least one
                // modifier; a duration of 3 keeps the splash and trail for 3 seconds.
                modelManager.ParticleManager.AddParticleEffects("lightsplash",
                    TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Modifiers[0].Duration),
                    activator, offset);

                modelManager.ParticleManager.AddParticleEffects("dashtrail",
                    TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Modifiers[0].Duration),
                    activator, offset);
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager) {
            Activate(activator, modelManager);
        }
    }
}
