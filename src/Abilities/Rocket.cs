/*
 * Rocket ability: on activation it plays a faction-specific sound and spawns a projectile 70 units
 * in front of and 80 above the activator. It registers the projectile with the ModelManager,
 * attaches a half-second trail effect and sets its death explosion. Cooldown, sprite, speed,
 * range, sound and modifiers all come from the options entry under this ability's Name.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace PoniesVsDragons.Abilities
{
    internal class Rocket : Ability
    {
        private AudioManager audioManager;

        public Rocket()
        {
            // Starting at zero makes the rocket usable straight away.
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name
        {
            get { return "rocket"; }
        }

        public override TimeSpan Cooldown
        {
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown); }
        }

        public override TimeSpan TimeToUse
        {
            get { return timeToUse; }
        }

        public override string SpriteName
        {
            get { return OptionManager.GetInstance().Abilities[Name].SpriteName; }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager)
        {
            AbilityInfo abilityInfo = OptionManager.GetInstance().Abilities[Name];
            // This overload fires only when the cooldown has run out, restarts it before firing,
            // and aims along the activator's own facing.
            if (this.timeToUse <= TimeSpan.Zero)
            {
                this.timeToUse = Cooldown;
                Vector3 relativePosition = new Vector3();
                // Sin for X and Cos for Z place the spawn point along the facing direction: facing
                // 0 gives an offset of (0, 80, 70), and facing π/2 gives (70, 80, 0).
                relativePosition.X = (float)Math.Sin(activator.Facing) * 70.0f;
                relativePosition.Z = (float)Math.Cos(activator.Facing) * 70.0f;
                relativePosition.Y = 80.0f;


                Vector3 position = activator.Position + relativePosition;
                audioManager.PlaySoundControlled(abilityInfo.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
                // The action given to the projectile adds the ability's modifiers, then only the
                // Speed, Stun and Health modifiers from the faction's tower upgrades. Being a
                // closure, it reads the upgrade list when it runs, not when the rocket is fired.
                Action<UnitModel> action = u => { 
                    u.AddModifiers(abilityInfo.Modifiers);
                    u.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(activator.Owner.Faction, typeof(Tower)).Where(m => m.Type == "Speed" || m.Type == "Stun" || m.Type == "Health").ToList());
                };
                Projectile p = new Projectile(AssetManager.GetModel("rocket"), modelManager, position, 
                    activator.Facing, abilityInfo.Speed, abilityInfo.Range, activator.Owner, action);
                modelManager.AddProjectile(p);
                modelManager.ParticleManager.AddParticleEffects("rockettrail", TimeSpan.FromSeconds(.5), p, new Vector3(0, 0, 0));
                p.SetDeathParticle("smallexplode");
            }
        }

        /// <summary>
        /// This overload aims at a target; like the other, it fires only when the cooldown has run
        /// out and then restarts it.
        /// </summary>
        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            if (this.timeToUse > TimeSpan.Zero)
            {
                return;
            }
            this.timeToUse = Cooldown;
            AbilityInfo abilityInfo = OptionManager.GetInstance().Abilities[Name];
            Vector3 shift = target.Position - activator.Position;
            // Atan2(X, Z) matches the Sin/Cos convention above: a target offset of (10, 0, 10)
            // gives a facing of π/4.
            float facing = (float)Math.Atan2(shift.X, shift.Z);

            Vector3 relativePosition = new Vector3((float)Math.Sin(facing) * 70.0f, 80.0f,
                                                   (float)Math.Cos(facing) * 70.0f);
            audioManager.PlaySoundControlled(abilityInfo.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
                Action<UnitModel> action = u => { 
                    u.AddModifiers(abilityInfo.Modifiers);
                    u.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(activator.Owner.Faction, typeof(Tower)).Where(m => m.Type == "Speed" || m.Type == "Stun" || m.Type == "Health").ToList());
                };
                Projectile p = new Projectile(AssetManager.GetModel("rocket"), modelManager, activator.Position + relativePosition,
                    facing, abilityInfo.Speed, abilityInfo.Range, activator.Owner, action);
            modelManager.AddProjectile(p);
            modelManager.ParticleManager.AddParticleEffects("rockettrail", TimeSpan.FromSeconds(.5), p, new Vector3(0, 0, 0));
            p.SetDeathParticle("smallexplode");
        }
    }
}
