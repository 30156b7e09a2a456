/*
 * Fires a single damaging projectile for a unit, either along the unit's current facing or aimed
 * at a target unit, and then puts the ability on cooldown. Both Activate overloads read speed,
 * range, sound and damage from the OptionManager entry keyed by Name. They multiply the configured
 * damage by the activator's matching AbilityDamageModifier values and give ModelManager a
 * Projectile whose hit callback lowers the hit unit's health. Activation does nothing while
 * timeToUse is above zero, and each successful activation resets it to the full Cooldown.
 */
using System;
using Microsoft.Xna.Framework;
using System.Linq;

namespace PoniesVsDragons.Abilities
{
    class CreepAttack : Ability
    {
        private AudioManager audioManager;

        public CreepAttack()
        {
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name { get { return "creep attack"; } }
        /// <summary>
        /// Read from the options entry on every access, so a changed config value takes effect on
        /// the next activation.
        /// </summary>
        public override TimeSpan Cooldown
        {
            get
            {
                return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown);
            }
        }
        public override TimeSpan TimeToUse { get { return timeToUse; } }
        public override string SpriteName { get { return OptionManager.GetInstance().Abilities[Name].SpriteName; } }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager)
        {

            AbilityInfo abilityInfo = OptionManager.GetInstance().Abilities[Name];

            if (timeToUse <= TimeSpan.Zero)
            {
                // Set ability on cooldown
                timeToUse = Cooldown;

                // Calculate projectile direction
                Vector3 direction = new Vector3();
                // The spawn point sits 70 units out horizontally in the facing direction and 80
                // units up, so the projectile starts ahead of and above the unit. X uses Sin and Z
                // uses Cos, which matches the Atan2(X, Z) facing used in the targeted overload.
                direction.X = (float)Math.Sin(activator.Facing) * 70;
                direction.Z = (float)Math.Cos(activator.Facing) * 70;
                direction.Y = 80;

                var projectileBoost = activator.Modifiers.Where(m => m is AbilityDamageModifier)
                    .Cast<AbilityDamageModifier>().Where(m => m.Ability == Name);
                float projectileBoostMod = 1;
                // Aggregate throws on an empty sequence, so the multiplier stays 1 unless at least
                // one boost matches this ability's name. Boosts multiply together: values 1.5 and
                // 2 give 3.
                if (projectileBoost.Count() > 0)
                {
                    projectileBoostMod = projectileBoost.Select(m => m.Value).Aggregate((i, j) => i*j);
                }

                audioManager.PlaySoundControlled(
                    abilityInfo.SoundName[activator.Owner.Faction.ToString().ToLower()],
                    activator.Position);

                // Function to apply on hit
                Action<UnitModel> onHit = (u) => u.AddModifier(new HealthModifier(u,
                    -OptionManager.GetInstance().Abilities[Name].Modifiers.Where(m => m.Type == "Damage")
                    .FirstOrDefault().Value * projectileBoostMod));

                // The hit callback negates the configured Damage value so that HealthModifier
                // lowers health. The boost multiplier is captured at activation, while the base
                // damage is looked up again when the hit happens. With Damage 10 and a boost of 3,
                // a hit applies -30.
                Projectile projectile = new Projectile(AssetManager.GetModel("projectile"), modelManager,
                    activator.Position + direction, activator.Facing,
                    OptionManager.GetInstance().Abilities[Name].Speed,
                    OptionManager.GetInstance().Abilities[Name].Range,
                    activator.Owner, onHit);

                // Add projectile to map
                modelManager.AddProjectile(projectile);
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            // Returns early while the cooldown is still running; the untargeted overload makes the
            // same check with an enclosing if.
            if (timeToUse > TimeSpan.Zero)
            {
                return;
            }
            // Set ability on cooldown
            timeToUse = Cooldown;

            AbilityInfo abilityInfo = OptionManager.GetInstance().Abilities[Name];

            // Calculate projectile direction
            Vector3 direction = target.Position - activator.Position;
            // Atan2(X, Z) gives the yaw of the vector to the target. A target straight along +X
            // yields π/2, so the spawn offset below becomes (70, 80, 0).
            float facing = (float)Math.Atan2(direction.X, direction.Z);
            Vector3 offsetDirection = new Vector3((float)Math.Sin(facing) * 70, 80, (float)Math.Cos(facing) * 70);

            var projectileBoost = activator.Modifiers.Where(m => m is AbilityDamageModifier)
                    .Cast<AbilityDamageModifier>().Where(m => m.Ability == Name);
            float projectileBoostMod = 1;
            if (projectileBoost.Count() > 0)
            {
                projectileBoostMod = projectileBoost.Select(m => m.Value).Aggregate((i, j) => i * j);
            }

            audioManager.PlaySoundControlled(
                    OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()],
                    activator.Position);

            // Function to apply on hit
            Action<UnitModel> onHit = (u) => u.AddModifier(new HealthModifier(u,
                -OptionManager.GetInstance().Abilities[Name].Modifiers.Where(m => m.Type == "Damage")
                .FirstOrDefault().Value * projectileBoostMod));

            // Create new projectile
            Projectile projectile = new Projectile(AssetManager.GetModel("projectile"), modelManager, activator.Position
                + offsetDirection,
                facing, abilityInfo.Speed, abilityInfo.Range,
                activator.Owner, onHit);

            // Add projectile to map
            modelManager.AddProjectile(projectile);
        }
    }
}
