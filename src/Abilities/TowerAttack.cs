/*
 * Implements the tower's attack: once its timer has run out, it spawns a projectile ahead of and
 * above the tower, pointed along the tower's facing or toward a given target. Both Activate
 * overloads reset timeToUse to the configured cooldown and read speed, range, sound and base
 * damage from the OptionManager entry keyed by Name. Each also plays a sound chosen by faction.
 * Damage is the base value scaled by the product of the tower's AbilityDamageModifiers for this
 * ability. The projectile's collision action also applies tower upgrade modifiers of type Speed,
 * and of type Stun on a ten percent roll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.Abilities
{
    internal class TowerAttack : Ability
    {
        /// <summary>
        /// Fetched once in the constructor and reused for every shot's sound.
        /// </summary>
        AudioManager audioManager;

        public TowerAttack()
        {
            // Zero means the first activation fires at once.
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name
        {
            // Also the key for OptionManager's Abilities entries and for matching
            // AbilityDamageModifier.Ability, so changing it breaks those lookups.
            get { return "tower attack"; }
        }

        public override TimeSpan Cooldown
        {
            // Read from options on every access, in seconds; both Activate methods copy it into
            // timeToUse when they fire.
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
        /// <summary>
        /// Activate the ability based on the activator unit and modelmanager
        /// </summary>
        /// <param name="activator"></param>
        /// <param name="modelManager"></param>
        public override void Activate(UnitModel activator, ModelManager modelManager)
        {

            AbilityInfo attributes = OptionManager.GetInstance().Abilities[Name];
            // Calls made while the timer is above zero return without doing anything.
            if (timeToUse <= TimeSpan.Zero)
            {
                // Set before any other work, so later calls are blocked until the timer drains
                // again.
                timeToUse = Cooldown;
                Vector3 directionVector = new Vector3();

                // Compute the vector in this direction
                directionVector.X = (float)Math.Sin(activator.Facing) * 70;
                directionVector.Z = (float)Math.Cos(activator.Facing) * 70;
                // Spawn offset is 70 units out horizontally along the facing angle and 80 up;
                // facing 0 gives (0, 80, 70), facing π/2 gives (70, 80, 0).
                directionVector.Y = 80;
             
                // Create modifier
                IEnumerable<AbilityDamageModifier> abilityModifiers = activator.Modifiers.Where(m => m is AbilityDamageModifier).Cast<AbilityDamageModifier>().Where(m => m.Ability == Name);
                float attackModifier = 1;
                // Aggregate throws on an empty sequence, hence this check; with no modifiers the
                // multiplier stays 1.
                if (abilityModifiers.Count() > 0)
                {
                    // Values multiply: 1.5 and 1.2 give 1.8, so a base damage of 20 removes 36
                    // health on hit.
                    attackModifier = abilityModifiers.Select(m => m.Value).Aggregate((i, j) => i * j);
                }
                // Create projectile
                Vector3 projectilePosition = activator.Position + directionVector;

                // Play sound
                audioManager.PlaySoundControlled(attributes.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);

                // Action for collision. 
                Action<UnitModel> onCollisionAction = u => {
                    // Give damage to colliding target
                    u.AddModifier(new HealthModifier(u, -attributes.Modifiers[0].Value * attackModifier));

                    // Add modifiers from upgrades
                    u.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(activator.Owner.Faction, typeof(Tower)).Where(m => m.Type == "Speed").ToList());

                    // Add stun with a ten percent chance
                    Random random = new Random();
                    // NextDouble is in [0, 1), so values below 0.1 add the Stun upgrade modifiers
                    // on about one hit in ten.
                    if (random.NextDouble() < .1)
                    {
                        u.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(activator.Owner.Faction, typeof(Tower)).Where(m => m.Type == "Stun").ToList());
                    }
                };

                // Create projectile and add it to the model manager
                Projectile fireball = new Projectile(AssetManager.GetModel("projectile"), modelManager, projectilePosition, activator.Facing, attributes.Speed, attributes.Range, activator.Owner, onCollisionAction);
                // Registering with the model manager puts the shot in play; without this the
                // projectile is built but never added.
                modelManager.AddProjectile(fireball);
            }
        }

        /// <summary>
        /// Aimed variant with the same cooldown, damage and collision effects, but the direction
        /// comes from the target's position instead of the tower's facing.
        /// </summary>
        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            if (timeToUse > TimeSpan.Zero)
            {
                return;
            }
            timeToUse = Cooldown;


            AbilityInfo attributes = OptionManager.GetInstance().Abilities[Name];
            
            Vector3 direction = target.Position - activator.Position;
            // Atan2(X, Z) inverts the Sin/Cos offset below, so the spawn point and projectile face
            // the target; a target at the same position gives Atan2(0, 0) = 0.
            float facing = (float)Math.Atan2(direction.X, direction.Z);

            // Create modifier
            IEnumerable<AbilityDamageModifier> abilityModifiers = activator.Modifiers.Where(m => m is AbilityDamageModifier).Cast<AbilityDamageModifier>().Where(m => m.Ability == Name);
            float attackModifier = 1;
            if (abilityModifiers.Count() > 0)
            {
                attackModifier = abilityModifiers.Select(m => m.Value).Aggregate((i, j) => i * j);
            }

            Vector3 directionVector = new Vector3();

            // Compute the vector in this direction
            directionVector.X = (float)Math.Sin(facing) * 70;
            directionVector.Z = (float)Math.Cos(facing) * 70;
            directionVector.Y = 80;

            

            // Play sound
            audioManager.PlaySoundControlled(attributes.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);

            // Action for collision. 
            Action<UnitModel> onCollisionAction = u => {
                // Give damage to colliding target
                u.AddModifier(new HealthModifier(u, -attributes.Modifiers[0].Value * attackModifier));

                // Add modifiers from upgrades
                u.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(activator.Owner.Faction, typeof(Tower)).Where(m => m.Type == "Speed").ToList());

                // Add stun with a ten percent chance
                Random random = new Random();
                if (random.NextDouble() < .1)
                {
                    u.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(activator.Owner.Faction, typeof(Tower)).Where(m => m.Type == "Stun").ToList());

                }
            };

            
            // Create the new damage causing projectile
            Projectile p = new Projectile(AssetManager.GetModel("projectile"), modelManager, activator.Position + directionVector, facing, attributes.Speed, attributes.Range, activator.Owner, onCollisionAction);

            // Add the new projectile to the level
            modelManager.AddProjectile(p);
        }
    }
}
