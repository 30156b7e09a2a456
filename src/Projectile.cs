/*
 * Moves a model in a straight line. Update advances it by a fixed velocity, taken from facing and
 * speed, and subtracts the distance from the remaining range; once range drops below zero it sets
 * Expired. The onCollision callback and owner are stored for whatever code detects hits to use.
 * Die can spawn an optional particle effect and sound, each enabled only by calling its setter
 * first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons
{
    class Projectile : BasicModel
    {
        Vector3 velocity;
        private float range;
        private bool expired;
        private Hero owner;
        private Action<UnitModel> onCollision;

        bool hasDeathParticle = false;
        string deathParticle;

        bool hasDeathSound = false;
        string deathSound;

        static AudioManager audioManager = AudioManager.GetInstance();

        public Projectile(Model model,
            ModelManager modelManager,
            Vector3 position,
            float facing,
            float speed,
            float range,
            Hero owner,
            Action<UnitModel> onCollision) : base(model, modelManager, position, speed)
        {
            this.Facing = facing;
            this.velocity = new Vector3();
            // Velocity is in units per Update, not per second; speed 10 at facing 0 gives (0, 0,
            // 10).
            velocity.X = (float)Math.Sin(facing) * speed;
            velocity.Z = (float)Math.Cos(facing) * speed;
            this.range = range;
            this.owner = owner;
            this.onCollision = onCollision;
            // Lets the Position setter store moves without clamping to the map bounds.
            this.isProjectile = true; // float control
            // Overrides the base scale of 50 for all projectiles.
            this.Scale = 35;
        }

        public override void Update(GameTime gameTime)
        {
            // With range 100 and speed 30, range is -20 after the fourth Update, and Expired is
            // set then.
            Position += velocity;
            range -= velocity.Length();
            if (range < 0)
            {
                expired = true;
            }
            // base.Update runs after the move, so attached trails follow the new position in the
            // same frame.
            base.Update(gameTime);
        }

        public Action<UnitModel> OnCollision
        {
            get { return onCollision; }
            set { onCollision = value; }
        }

        public bool Expired
        {
            get { return expired; }
            set { expired = value; }
        }

        public Hero Owner
        {
            get { return owner; }
        }

        public void SetDeathParticle(string effectName)
        {
            deathParticle = effectName;
            hasDeathParticle = true;
        }

        public void SetDeathSound(string soundName)
        {
            deathSound = soundName;
            hasDeathSound = true;
        }

        public override void Die(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (hasDeathParticle)
            {
                // Spawns the named effect at the final position and facing for 0.5 s.
                modelManager.ParticleManager.AddParticleEffects(deathParticle, Position, Facing, 0, TimeSpan.FromSeconds(0.5));
            }
            if (hasDeathSound)
            {
                audioManager.PlaySoundControlled(deathSound, Position);
            }

            base.Die(gameTime);
        }
    }
}
