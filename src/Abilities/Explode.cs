/*
 * Deals an area burst of the first configured modifier to every enemy creep, hero, tower and city
 * whose distance from a blast centre is strictly below the configured range. Enemies are those
 * whose Owner differs from the activator's Owner. The self-cast overload centres the blast on the
 * activator and shows an explode effect there. The targeted overload centres it 200 units toward
 * the target and shows a fire-breath effect. Both overloads run only when timeToUse is at or below
 * zero, and they reset it through AdjustedTimeToUse before applying damage.
 */
using System;
using Microsoft.Xna.Framework;
using System.Linq;

namespace PoniesVsDragons.Abilities
{
    class Explode : Ability
    {
        private AudioManager audioManager;

        // Self cast specific vars
        private bool isFiring;
        private TimeSpan firingInterval;
        private int repeatsLeft;

        /// <summary>
        /// Centre of the last blast, overwritten on each activation. The self-cast overload's
        /// distance checks use the activator's position directly rather than this field.
        /// </summary>
        private Vector3 origin;

        // Random casts specific vars
        private UnitModel activator;
        private ModelManager modelManager;
        private AbilityInfo info;
        
        public Explode()
        {
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name { get { return "explode"; } }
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
            if (timeToUse <= TimeSpan.Zero)
            {
                audioManager.PlaySoundControlled(
                    OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()],
                    activator.Position);

                // The effect is placed at the unit's position with its facing and lasts a quarter
                // of a second.
                modelManager.ParticleManager.AddParticleEffects("explode", activator.Position, 
                    activator.Facing, 0.0f, TimeSpan.FromSeconds(0.25));

                // Set ability on cooldown
                timeToUse = AdjustedTimeToUse(activator);

                // Get all units in explode range
                origin = activator.Position;

                // Get units in range
                float range = OptionManager.GetInstance().Abilities[Name].Range;
                // Apply damage to nearby enemies

                foreach (var creep in modelManager.Creeps.Where(c => c.Owner != activator.Owner))
                {
                    // The comparison is strict, so a unit exactly at range is not hit; the same
                    // check repeats for heroes, towers and cities.
                    if ((creep.Position - activator.Position).Length() < range)
                    {
                        // Every target in range receives the same first modifier entry from the
                        // options, with no scaling by distance.
                        creep.AddModifier(new HealthModifier(creep, 
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }

                foreach (var hero in modelManager.Heroes.Where(h => h.Owner != activator.Owner))
                {
                    if ((hero.Position - activator.Position).Length() < range)
                    {
                        hero.AddModifier(new HealthModifier(hero, 
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }

                foreach (var tower in modelManager.Towers.Where(t => t.Owner != activator.Owner))
                {
                    if ((tower.Position - activator.Position).Length() < range)
                    {
                        tower.AddModifier(new HealthModifier(tower, 
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }

                foreach (var city in modelManager.Cities.Where(c => c.Owner != activator.Owner))
                {
                    if ((city.Position - activator.Position).Length() < range)
                    {
                        city.AddModifier(new HealthModifier(city, 
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            if (timeToUse <= TimeSpan.Zero)
            {
                // Set ability on cooldown
                timeToUse = AdjustedTimeToUse(activator);

                // Calculate breath origin
                Vector3 direction = target.Position - activator.Position;
                // Yaw toward the target from Atan2(X, Z). A target due +Z gives 0, so the origin
                // moves 200 along Z and the breath effect starts at offset (0, 80, 70).
                float facing = (float)Math.Atan2(direction.X, direction.Z);
                Vector3 offsetDirection = new Vector3((float)Math.Sin(facing) * 70, 80, (float)Math.Cos(facing) * 70);
                // The blast centre is pushed 200 units along the facing. Units behind or beside
                // the caster can therefore fall outside range even when they stand close to it.
                origin = activator.Position;
                origin.X += (float)Math.Sin(facing) * 200;
                origin.Z += (float)Math.Cos(facing) * 200;
                
                // Get units in range
                float range = OptionManager.GetInstance().Abilities[Name].Range;
                // Apply damage to nearby enemies

                foreach (var creep in modelManager.Creeps.Where(c => c.Owner != activator.Owner))
                {
                    // Distances here are measured from the shifted origin, not from the caster.
                    if ((creep.Position - origin).Length() < range)
                    {
                        creep.AddModifier(new HealthModifier(creep, 
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }

                foreach (var hero in modelManager.Heroes.Where(h => h.Owner != activator.Owner))
                {
                    if ((hero.Position - origin).Length() < range)
                    {
                        hero.AddModifier(new HealthModifier(hero, 
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }

                foreach (var tower in modelManager.Towers.Where(t => t.Owner != activator.Owner))
                {
                    if ((tower.Position - origin).Length() < range)
                    {
                        tower.AddModifier(new HealthModifier(tower,
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }

                foreach (var city in modelManager.Cities.Where(c => c.Owner != activator.Owner))
                {
                    if ((city.Position - origin).Length() < range)
                    {
                        city.AddModifier(new HealthModifier(city,
                            OptionManager.GetInstance().Abilities[Name].Modifiers[0]));
                    }
                }
                // The fire-breath effect is added after damage is applied. It starts 70 units
                // ahead of the caster and 80 units up, and lasts one second.
                modelManager.ParticleManager.AddParticleEffects("firebreath", activator.Position + offsetDirection,
                    facing, 5, TimeSpan.FromSeconds(1));
            }
        }
    }
}
