/*
 * Fires a projectile on a cooldown. Each Activate overload does nothing until timeToUse has
 * reached zero. It then resets timeToUse to the configured cooldown, plays the faction's sound,
 * and spawns a Projectile a little ahead of and above the activator. The projectile carries a
 * damage callback and a particle trail that depends on the faction. All per-ability values
 * (cooldown, sprite, sound, speed, range, damage) come from the OptionManager entry keyed by Name.
 * The damage is scaled by the activator's matching AbilityDamageModifier values. One overload
 * shoots along the activator's facing; the other aims at a target unit.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace PoniesVsDragons.Abilities
{
    class HeroAttack : Ability
    {
        AudioManager audioManager;

        public HeroAttack()
        {
            // Starting at zero lets the first Activate fire at once.
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name
        {
            get { return "hero attack"; }
        }

        public override TimeSpan Cooldown
        {
            // Re-read from options on every access, as seconds; a configured 1.5 becomes a 1.5 s
            // cooldown.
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
            AbilityInfo ability = OptionManager.GetInstance().Abilities[Name];
            // While timeToUse is still positive the call is a no-op, so repeated presses during
            // the cooldown fire nothing.
            if (timeToUse <= TimeSpan.Zero)
            {
                timeToUse = Cooldown;
                // Spawn point is 70 units out along Facing in the XZ plane and 80 up; facing 0
                // gives (0, 80, 70), facing π/2 gives (70, 80, 0).
                Vector3 offset = new Vector3();
                offset.X = (float)Math.Sin(activator.Facing) * 70;
                offset.Z = (float)Math.Cos(activator.Facing) * 70;
                offset.Y = 80;

                // Only damage modifiers whose Ability matches this ability's Name count toward the
                // multiplier.
                var effects = (activator.Modifiers.Where(m => m is AbilityDamageModifier).Cast<AbilityDamageModifier>().Where(m => m.Ability == Name));
                float modifier = 1;
                // Aggregate without a seed throws on an empty sequence, so the multiplier stays 1
                // unless at least one modifier matches; two modifiers of 1.5 and 2 give 3.
                if (effects.Count() > 0)
                {
                    modifier = effects.Select(m => m.Value).Aggregate((i, j) => i * j);
                }

                Vector3 position = activator.Position + offset; // This will make the projectile spawn in the directional the activator is facing

                // The sound is chosen by the lower-cased faction name, so SoundName needs an entry
                // for each faction that uses this ability.
                audioManager.PlaySoundControlled(ability.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);

                // The multiplier is captured when firing, but the Damage value is re-read when the
                // projectile hits; Damage 20 with multiplier 1.5 applies a HealthModifier of -30.
                Action<UnitModel> doEffect = (u) =>
                {
                    u.AddModifier(new HealthModifier(u, -OptionManager.GetInstance().Abilities[Name].Modifiers.Where(
                        m => m.Type == "Damage").FirstOrDefault().Value * modifier));
                };

                Projectile projectile = new Projectile(
                    AssetManager.GetModel("projectile"),
                    modelManager,
                    position,
                    activator.Facing,
                    ability.Speed,
                    ability.Range,
                    activator.Owner,
                    doEffect);
                modelManager.AddProjectile(projectile);

                // Pony heroes get a "laserbolt" trail and every other faction gets "fireball";
                // either way it is attached to the projectile itself with no offset.
                if (activator.Owner.Faction == Faction.PONY)
                {
                    modelManager.ParticleManager.AddParticleEffects(
                        "laserbolt",
                        TimeSpan.FromSeconds(0.5),
                        projectile,
                        new Vector3(0, 0, 0));
                }
                else
                {
                    modelManager.ParticleManager.AddParticleEffects(
                        "fireball",
                        TimeSpan.FromSeconds(0.5),
                        projectile,
                        new Vector3(0, 0, 0));

                }
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            // Same cooldown guard as the facing-based overload, done as an early return.
            if (timeToUse > TimeSpan.Zero)
            {
                return;
            }
            AbilityInfo ability = OptionManager.GetInstance().Abilities[Name];
            Vector3 direction = target.Position - activator.Position;
            // Atan2(X, Z) matches the Sin/Cos convention used for offset and velocity; a target
            // straight along +X gives facing π/2.
            float facing = (float)Math.Atan2(direction.X, direction.Z);
            Vector3 offset = new Vector3((float)Math.Sin(facing) * 70, 80, (float)Math.Cos(facing) * 70);

            // The cooldown is reset only after the guard has passed, so a blocked call leaves it
            // untouched.
            timeToUse = Cooldown;
            audioManager.PlaySoundControlled(ability.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);

            var effects = (activator.Modifiers.Where(m => m is AbilityDamageModifier).Cast<AbilityDamageModifier>().Where(m => m.Ability == Name));
            float modifier = 1;
            if (effects.Count() > 0)
            {
                modifier = effects.Select(m => m.Value).Aggregate((i, j) => i * j);
            }

            Action<UnitModel> doEffect = (u) =>
            {
                u.AddModifier(new HealthModifier(u, -OptionManager.GetInstance().Abilities[Name].Modifiers.Where(
                    m => m.Type == "Damage").FirstOrDefault().Value * modifier));
            };

            Projectile projectile = new Projectile(
                AssetManager.GetModel("projectile"),
                modelManager,
                activator.Position + offset,
                facing,
                ability.Speed,
                ability.Range,
                activator.Owner, 
                doEffect);
            modelManager.AddProjectile(projectile);
            if (activator.Owner.Faction == Faction.PONY)
            {
                modelManager.ParticleManager.AddParticleEffects(
                    "laserbolt",
                    TimeSpan.FromSeconds(0.5),
                    projectile,
                    new Vector3(0, 0, 0));
            }
            else
            {
                modelManager.ParticleManager.AddParticleEffects(
                    "fireball",
                    TimeSpan.FromSeconds(0.5),
                    projectile,
                    new Vector3(0, 0, 0));

            }
        }
    }
}
