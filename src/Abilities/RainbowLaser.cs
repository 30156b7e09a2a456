/*
 * RainbowLaser fires a burst. Activate plays sounds, starts the particle effect, builds two
 * parallel horizontal rays and stores them in fields together with the activator, info and
 * modelManager. Update then fires once every 0.2 seconds, six times in all. On each of those
 * ticks, it applies a HealthModifier from Modifiers[0] to every enemy hero, creep, tower and city
 * within info.Range that either ray hits. The two Activate overloads differ only in the firing
 * direction: the activator's Facing, or the direction toward the target.
 */
using System;
using System.Linq;
using PoniesVsDragons.Abilities;
using Microsoft.Xna.Framework;
using PoniesVsDragons.CollisionDetection;

namespace PoniesVsDragons.Abilities {
    
    class RainbowLaser : Ability {

        private AudioManager audioManager;

        /// <summary>
        /// These three fields drive the burst: isFiring gates Update, repeatsLeft counts remaining
        /// ticks, and firingInterval counts down to the next tick.
        /// </summary>
        private bool isFiring;
        private TimeSpan firingInterval;
        private int repeatsLeft;

        /// <summary>
        /// The rays are fixed at activation, so the beam does not follow later movement. The range
        /// check, however, reads the activator's current Position.
        /// </summary>
        private Ray ray1, ray2;
        private UnitModel activator;
        private ModelManager modelManager;
        private AbilityInfo info;

        public RainbowLaser()
            : base() {
            timeToUse = System.TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override string Name {
            get { return "rainbow laser"; }
        }

        public override System.TimeSpan Cooldown {
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown); }
        }

        public override System.TimeSpan TimeToUse { get { return timeToUse; } }

        public override string SpriteName {
            get { return OptionManager.GetInstance().Abilities[Name].SpriteName; }
        }

        public override void Update(GameTime gameTime) {

            // The stored fields are only read while isFiring is set, which Activate sets after
            // filling them.
            if (isFiring) {
                firingInterval -= gameTime.ElapsedGameTime;
                // The interval starts at 0.2 s, so the first hit lands about 0.2 s after
                // activation and the sixth about 1.2 s after.
                if (repeatsLeft > 0 && firingInterval <= TimeSpan.Zero) {
                    repeatsLeft--;
                    // The interval is reset rather than carrying over the overshoot, so at most
                    // one tick happens per Update even after a long frame.
                    firingInterval = TimeSpan.FromSeconds(0.2);

                    // Heroes
                    foreach (Hero h in modelManager.Heroes.Where(h => h.Owner != activator.Owner).Where(h => (h.Position - activator.Position).Length() < info.Range)) {
                        // A target hit by both rays still gets only one modifier per tick because
                        // of the ||.
                        if (CollisionDetector.SlowIsColliding(ray1, h) ||
                            CollisionDetector.SlowIsColliding(ray2, h)) {
                            h.AddModifier(new HealthModifier(h, info.Modifiers[0]));
                        }
                    }
                    // Creeps
                    foreach (Creep c in modelManager.Creeps.Where(c => c.Owner != activator.Owner).Where(c => (c.Position - activator.Position).Length() < info.Range)) {
                        if (CollisionDetector.SlowIsColliding(ray1, c) ||
                            CollisionDetector.SlowIsColliding(ray2, c)) {
                            c.AddModifier(new HealthModifier(c, info.Modifiers[0]));
                        }
                    }
                    // Towers
                    foreach (Tower t in modelManager.Towers.Where(t => t.Owner != activator.Owner).Where(t => (t.Position - activator.Position).Length() < info.Range)) {
                        if (CollisionDetector.SlowIsColliding(ray1, t) ||
                            CollisionDetector.SlowIsColliding(ray2, t)) {
                            t.AddModifier(new HealthModifier(t, info.Modifiers[0]));
                        }
                    }
                    // Cities
                    foreach (City c in modelManager.Cities.Where(c => c.Owner != activator.Owner).Where(c => (c.Position - activator.Position).Length() < info.Range)) {
                        if (CollisionDetector.SlowIsColliding(ray1, c) ||
                            CollisionDetector.SlowIsColliding(ray2, c)) {
                            c.AddModifier(new HealthModifier(c, info.Modifiers[0]));
                        }
                    }
                }

                // This is checked after the tick, so the sixth tick still lands before firing
                // stops.
                if (repeatsLeft <= 0) {
                    isFiring = false;
                }
            }
            // The base update runs whether or not a burst is active.
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager) {
            if (timeToUse <= System.TimeSpan.Zero) {
                #region Sound Code
                audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()],
                    activator.Position);

                audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].TauntName[activator.Owner.Faction.ToString().ToLower()],
                   activator.Position);
                #endregion

                timeToUse = AdjustedTimeToUse(activator);
                Vector3 offset = new Vector3(), side;

                // Facing is an angle in the XZ plane, with sin giving X and cos giving Z; for
                // example, Facing π/2 puts the effect at offset (70, 80, 0).
                offset.X = (float)Math.Sin(activator.Facing) * 70;
                offset.Z = (float)Math.Cos(activator.Facing) * 70;
                offset.Y = 80;

                modelManager.ParticleManager.AddParticleEffects(
                    "rainbowlaser", activator.Position + offset, activator.Facing, 500, TimeSpan.FromSeconds(0.075));

                this.activator = activator;

                // Zeroing Y and normalizing gives the unit firing direction; for example, (70, 0,
                // 0) becomes (1, 0, 0).
                offset.Y = 0;
                offset.Normalize();
                // Rotating the direction 90° in the XZ plane gives the sideways axis; for example,
                // (1, 0, 0) gives (0, 0, -1). The rays start 30 units on each side of the
                // activator, 60 apart, at height 70.
                side = new Vector3(offset.Z, 0, -offset.X);
                this.ray1 = new Ray(this.activator.Position + new Vector3(0, 70, 0) + side * 30, offset);
                this.ray2 = new Ray(this.activator.Position + new Vector3(0, 70, 0) - side * 30, offset);
                this.info = OptionManager.GetInstance().Abilities[Name];
                this.modelManager = modelManager;
                this.isFiring = true;
                // Six ticks make the burst, each dealing the same modifier.
                this.repeatsLeft = 6;
                this.firingInterval = TimeSpan.FromSeconds(0.2);
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager) {
            if (timeToUse <= System.TimeSpan.Zero) {
                #region Sound Code
                audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()],
                    activator.Position);

                audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].TauntName[activator.Owner.Faction.ToString().ToLower()],
                   activator.Position);
                #endregion

                timeToUse = AdjustedTimeToUse(activator);
                Vector3 direction, side;

                direction = target.Position - activator.Position;
                // Atan2(X, Z) matches the sin/cos convention above, so facing points at the
                // target. If the target sits exactly on the activator, Atan2(0, 0) returns 0 and
                // the beam points along +Z.
                float facing = (float)Math.Atan2(direction.X, direction.Z);
                Vector3 offset = new Vector3((float)Math.Sin(facing) * 70, 80, (float)Math.Cos(facing) * 70);
                modelManager.ParticleManager.AddParticleEffects("rainbowlaser", activator.Position + offset, facing, 500, TimeSpan.FromSeconds(0.075));

                this.activator = activator;

                // This yields the same unit direction as the horizontal part of direction, so the
                // rays head toward the target.
                offset.Y = 0;
                offset.Normalize();

                side = new Vector3(offset.Z, 0, -offset.X);
                this.ray1 = new Ray(this.activator.Position + new Vector3(0, 70, 0) + side * 30, offset);
                this.ray2 = new Ray(this.activator.Position + new Vector3(0, 70, 0) - side * 30, offset);
                this.info = OptionManager.GetInstance().Abilities[Name];
                this.modelManager = modelManager;
                this.isFiring = true;
                this.repeatsLeft = 6;
                this.firingInterval = TimeSpan.FromSeconds(0.2);
            }
        }
    }
}
