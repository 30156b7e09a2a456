/*
 * Spawns and runs named particle effects. AddParticleEffects turns an effect name into a
 * ParticleEmitterEntity and fills it with particle systems. How many systems it adds, and at what
 * emission rate, depends on the level of detail read from OptionManager at construction. It can
 * also attach the emitter to a model, and it stores the emitter in a list. Update advances every
 * stored emitter and then drops the ones flagged Expired, and Draw renders each one through the
 * shared camera. LoadContent has to run before any effect is added, because every particle system
 * is built with the shader it loads, and until then that field is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.ParticleEngine;

namespace PoniesVsDragons
{
    class ParticleManager
    {
        /// <summary>
        /// Emitters owned by this manager, in the order they were added. KillDeadParticleEmitters
        /// replaces this list with a filtered copy rather than removing items in place.
        /// </summary>
        List<ParticleEmitterEntity> particleEmitterEntities;

        GraphicsDevice graphics;

        OptionManager options;
        Camera camera;

        /// <summary>
        /// Shader loaded by LoadContent and handed to every particle system created below.
        /// </summary>
        Effect particleEffect;

        /// <summary>
        /// One-second value given to the three fire systems of the firebreath effect.
        /// </summary>
        TimeSpan defaultTime = TimeSpan.FromSeconds(1.0);

        /// <summary>
        /// Copy of OptionManager.LevelOfDetail taken in the constructor, so changing the option
        /// later does not affect an existing manager. A value of 0 turns effects off, 1 trims most
        /// effects down, and the value also scales emission rates.
        /// </summary>
        int detailLevel;

        /// <summary>
        /// Used only to pick a laserbolt color.
        /// </summary>
        Random randomGenerator = new Random();

        AudioManager audioManager = AudioManager.GetInstance();

        /// <summary>
        /// Keeps the camera for Draw and the graphics device for building particle systems; the
        /// emitter list starts empty.
        /// </summary>
        public ParticleManager(Camera camera, GraphicsDevice graphics)
        {
            this.camera = camera;
            this.graphics = graphics;

            options = OptionManager.GetInstance();
            detailLevel = options.LevelOfDetail;

            particleEmitterEntities = new List<ParticleEmitterEntity>();
        }

        public void LoadContent()
        {
            particleEffect = AssetManager.GetEffect("ParticleEffect");
        }

        /// <summary>
        /// Each emitter's own Update runs first, so an emitter that flags itself Expired while
        /// updating is gone before the next Draw.
        /// </summary>
        public void Update(GameTime gameTime) 
        {

            foreach (ParticleEmitterEntity pE in particleEmitterEntities) 
            {
                pE.Update(gameTime);

            }

            // Filtering waits until the foreach has finished, since changing a List while
            // enumerating it throws InvalidOperationException.
            KillDeadParticleEmitters();
        }

        /// <summary>
        /// Draws in list order with the camera given to the constructor. Expired emitters were
        /// filtered out by the last Update, except any added since then.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            foreach (ParticleEmitterEntity pE in particleEmitterEntities)
            {
                pE.Draw(gameTime, camera);
            }
        }

        /// <summary>
        /// Free-standing effect at a world position with a facing and speed. Mode 0 skips
        /// attachment, so the null model is never touched. The emitter is registered but not
        /// returned to the caller.
        /// </summary>
        public void AddParticleEffects(string particleType, Vector3 position, float facing, float speed, TimeSpan timeToExpire)
        {
            AddParticleEffects(particleType, position, facing, speed, timeToExpire, null, Vector3.Zero, 0);
        }

        /// <summary>
        /// Mode 1 attaches the emitter to the model at the given offset. Position, facing and speed
        /// are passed as zero, and the emitter is not returned to the caller.
        /// </summary>
        public void AddParticleEffects(string particleType, TimeSpan timeToExpire, BasicModel model, Vector3 offset)
        {
            AddParticleEffects(particleType, Vector3.Zero, 0, 0, timeToExpire, model, offset, 1);
        }

        /// <summary>
        /// Same as the attaching overload but passes mode 2 and returns the emitter. Inside the
        /// main method, modes 1 and 2 take the same path, so the only difference is that the result
        /// is handed back. That result is null when detail is off, and it may already be flagged
        /// Expired at low detail.
        /// </summary>
        public ParticleEmitterEntity AddParticleEffectsRet(string particleType, TimeSpan timeToExpire, BasicModel model, Vector3 offset)
        {
            return AddParticleEffects(particleType, Vector3.Zero, 0, 0, timeToExpire, model, offset, 2);
        }

        /// <summary>
        /// Builds one effect. When detail is 0 it returns null without creating anything. Otherwise
        /// it creates the emitter, adds the systems for particleType, attaches the emitter to model
        /// when mode is above 0, and registers it. Names match case-insensitively. An unknown name
        /// throws ArgumentException before the emitter is attached or registered, and a null name
        /// throws NullReferenceException at ToLower.
        /// </summary>
        public ParticleEmitterEntity AddParticleEffects(string particleType, Vector3 position, float facing, float speed, TimeSpan timeToExpire, BasicModel model, Vector3 offset, int mode)
        {
            // level of detail considerations:
            // 0 - not turning this on
            // 1 - minimal
            // 2 - medium
            // 3 - maximum


            if (detailLevel == 0)
                return null;

            // The emitter is created before the switch so each case can add systems to it or flag
            // it Expired.
            ParticleEmitterEntity pEmitter = new ParticleEmitterEntity(position,facing,speed);
            //what kind of particles are we putting in, do we want it immidiately, and for how long

            ParticleSystem particleSystem = null;

            // Base emission rate for the chosen effect; each case rescales it by detail level
            // before adding any system.
            Single defaultRate;

            switch (particleType.ToLower())
            {
                case "firebreath":

                    // Every case below except bloodsplatter scales its rate the same way: level 3
                    // keeps the base, levels 1 and 2 halve it, and anything above 3 doubles it.
                    // For firebreath, 25 becomes 12.5 at level 1 or 2, stays 25 at level 3, and
                    // becomes 50 at level 4.
                    defaultRate = 25.0f;
                    
                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    // Three identical fire bursts start at 0, 0.175 and 0.25 seconds, giving a
                    // staggered jet. All three use the one-second value and additive blending.
                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), 1.0f, defaultTime, BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), 1.0f, defaultTime, BlendState.Additive);
                    pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.175), timeToExpire);
                    
                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), 1.0f, defaultTime, BlendState.Additive);
                    pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.25), timeToExpire);
                    // Smoke follows at level 2 and up, on the same two delays as the later fire
                    // bursts. These systems use the shorter constructor, without the extra float,
                    // time and blend arguments.
                    if (detailLevel > 1)
                    {
                        particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"));
                        pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.175), timeToExpire);
                        particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"));
                        pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.25), timeToExpire);
                    }
                    break;
                case "fireball":
                    defaultRate = 25.0f;
                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), .25f, TimeSpan.FromSeconds(.15));
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    // Smoke is added only at level 2 and up. At level 1 the emitter is flagged
                    // Expired at once, so the next Update advances it one last time and then drops
                    // it from this manager's list.
                    if (detailLevel > 1)
                    {
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"), .25f, TimeSpan.FromSeconds(.15));
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }
                    break;
                case "laserbolt":
                    defaultRate = 25.0f;
                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    // Next(4) returns 0 to 3, so the bolt color is red, blue, green or yellow with
                    // equal odds.
                    int randomColor = randomGenerator.Next(4);
                    Color bulletColor;
                    if (randomColor == 0)
                        bulletColor = Color.Red;
                    else if (randomColor == 1)
                        bulletColor = Color.Blue;
                    else if (randomColor == 2)
                        bulletColor = Color.Green;
                    else if (randomColor == 3)
                        bulletColor = Color.Yellow;
                    else
                        bulletColor = Color.HotPink;
                    // The colored orb appears only at level 2 and up. The flare system, which gets
                    // no color argument, is added at every level.
                    if (detailLevel > 1)
                    {
                        particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), .75f, TimeSpan.FromSeconds(.15),bulletColor);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    
                    }
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("flare"), .5f, TimeSpan.FromSeconds(.05));
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    // Level 1 keeps only the flare, and the emitter is flagged Expired right away,
                    // as in the other low-detail cases.
                    if (detailLevel == 1) 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "rainbowlaser":
                    // A much higher base rate than the other effects: 500 becomes 250 at levels 1
                    // and 2, and 1000 above 3. The red, blue and green orbs start at 0, 0.25 and
                    // 0.5 seconds, and every level gets all three.
                    defaultRate = 500.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(.75),Color.Red);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(.75), Color.Blue);
                    pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.25), timeToExpire);
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(.75), Color.Green);
                    pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.5), timeToExpire);

                    break;               
                case "groupheal":
                    defaultRate = 40.0f;
                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    // The range passed to each rotating orb comes from the group heal ability's
                    // Range in the options. The four orbs share the same rate, range and π/60
                    // value and differ only in their final argument: 0, π/2, π and 3π/2, a quarter
                    // turn apart. Level 1 keeps only the red and blue ones at 0 and π, which are
                    // still opposite each other.
                    float healrange = options.Abilities["group heal"].Range;
                    if (detailLevel > 1)
                    {
                        // The heart burst is added only at level 2 and up, together with the green
                        // and yellow orbs at π/2 and 3π/2.
                        particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("heart"), .75f, TimeSpan.FromSeconds(3d), BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                        particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(1.5), Color.Green);
                        pEmitter.AddSystemRotate(particleSystem, defaultRate, healrange, (float)(Math.PI / 60), (float)(Math.PI / 2), timeToExpire);
                        particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(1.5), Color.Yellow);
                        pEmitter.AddSystemRotate(particleSystem, defaultRate, healrange, (float)(Math.PI / 60), (float)(3 * Math.PI / 2), timeToExpire);
                    }
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(1.5), Color.Red);
                    pEmitter.AddSystemRotate(particleSystem, defaultRate, healrange, (float)(Math.PI / 60), 0, timeToExpire);
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(1.5), Color.Blue);
                    pEmitter.AddSystemRotate(particleSystem, defaultRate, healrange, (float)(Math.PI / 60), (float)(Math.PI), timeToExpire);


                    break;
                case "roar":
                    defaultRate = 25.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    float roarrange = options.Abilities["roar"].Range;
                    // A black orb burst is always added; magenta and purple additive bursts join
                    // it at level 2 and up.
                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(3d),Color.Black);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    if (detailLevel > 1)
                    {
                        particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(3d), Color.Magenta, BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                        particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(3d), Color.Purple, BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    break;
                case "buildinglost":
                    defaultRate = 10.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    // A fire plume and sparks are added at every level. At level 2 and up, two
                    // smoke plumes follow, the second starting half a second after the first.
                    particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"),2.0f,TimeSpan.FromSeconds(2), BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("spark"),.5f, TimeSpan.FromSeconds(1d), BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    if (detailLevel > 1)
                    {
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"),2.0f,TimeSpan.FromSeconds(2));
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"), 2.0f, TimeSpan.FromSeconds(2));
                        pEmitter.AddSystemDelayed(particleSystem, defaultRate, TimeSpan.FromSeconds(.5),timeToExpire);

                    }
                    break;
                case "lightsplash":
                    defaultRate = 50.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    // lightsplash and darksplash share a base rate of 50 and the same orb
                    // fountain. They differ only in the last argument: additive blending here,
                    // Color.Black in darksplash.
                    particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), .5f, TimeSpan.FromSeconds(.25), BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    break;
                case "darksplash":
                    defaultRate = 50.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), .5f, TimeSpan.FromSeconds(.25),Color.Black);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    break;
                case "dashtrail":
                    defaultRate = 25.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    // This is the only system, added at every level, so the rate is all that
                    // detail changes here: 12.5 at levels 1 and 2, 25 at level 3, 50 above 3.
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(2.0d),Color.Orange);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    break;
                case "fear":
                    defaultRate = 10.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    // A single black orb fountain, added at every detail level.
                    particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), .5f, TimeSpan.FromSeconds(.5),Color.Black);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    break;
                case "stun":
                    // Stun has one of the lowest base rates, 5, so levels 1 and 2 emit at 2.5 and
                    // levels above 3 at 10.
                    defaultRate = 5.0f;
                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("star"), .25f, TimeSpan.FromSeconds(1),Color.Yellow);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    break;
                case "burningflame":
                    defaultRate = 5.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    particleSystem = new BurnParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), .5f, TimeSpan.FromSeconds(.5));
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    // Same low-detail rule as fireball: smoke only at level 2 and up, otherwise
                    // the emitter is flagged Expired at once.
                    if (detailLevel > 1)
                    {
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"), .5f, TimeSpan.FromSeconds(.5));
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "burninglight":
                    defaultRate = 5.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    particleSystem = new BurnParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(1.0d),Color.HotPink);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    // The hot pink orb burn is always added. The flare fountain, and staying
                    // registered past the next Update, both need level 2 or more.
                    if (detailLevel > 1)
                    {
                        particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("flare"), .5f, TimeSpan.FromSeconds(1),BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "volcanosmoke":
                    defaultRate = 10.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    particleSystem = new UpwardTrailParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"));
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    // The smoke system is added at every level, but detailLevel is at least 1
                    // here, so this test catches exactly level 1. In that case the emitter is
                    // flagged Expired and removed on the next Update.
                    if (detailLevel <= 1)
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "explode":
                    defaultRate = 20.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    // A fire plume and a spark burst at every level, plus a smoke plume from level
                    // 2. smallexplode below repeats this pattern with half the base rate (10
                    // instead of 20) and smaller float arguments.
                    particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"),1.5f,TimeSpan.FromSeconds(1.5),BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("spark"), .75f, TimeSpan.FromSeconds(1.5), BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    if (detailLevel > 1)
                    {
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"), 1f, TimeSpan.FromSeconds(2));
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }

                    break;
                case "smallexplode":
                    defaultRate = 10.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), .5f, TimeSpan.FromSeconds(1.5),BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    particleSystem = new ExplosionParticleSystem(graphics, particleEffect, AssetManager.GetParticle("spark"), .25f, TimeSpan.FromSeconds(1.5), BlendState.Additive);
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    if (detailLevel > 1) 
                    {
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"), .5f, TimeSpan.FromSeconds(2));
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }  
                    
                    break;
                case "mainshield":
                    defaultRate = 20.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    // Four rotating orb trails like groupheal, but with a fixed 300 in place of an
                    // ability range and π/120, half of groupheal's π/60. Level 1 keeps only the
                    // two at 0 and π.
                    if (detailLevel > 1)
                    {
                        particleSystem = new UpwardStraightTrailParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(2.0d),Color.CornflowerBlue, BlendState.Additive);
                        pEmitter.AddSystemRotate(particleSystem, defaultRate, 300, (float) (Math.PI / 120), (float)(Math.PI / 2), timeToExpire);
                        particleSystem = new UpwardStraightTrailParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(2.0d), Color.CornflowerBlue, BlendState.Additive);
                        pEmitter.AddSystemRotate(particleSystem, defaultRate, 300, (float) (Math.PI / 120), (float) (3 * Math.PI / 2), timeToExpire);
                    }
                    particleSystem = new UpwardStraightTrailParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(2.0d), Color.CornflowerBlue, BlendState.Additive);
                    pEmitter.AddSystemRotate(particleSystem, defaultRate, 300, (float) (Math.PI / 120), 0, timeToExpire);
                    particleSystem = new UpwardStraightTrailParticleSystem(graphics, particleEffect, AssetManager.GetParticle("orb"), 1.0f, TimeSpan.FromSeconds(2.0d), Color.CornflowerBlue, BlendState.Additive);
                    pEmitter.AddSystemRotate(particleSystem, defaultRate, 300, (float) (Math.PI / 120), (float) (Math.PI), timeToExpire);
                    

                    break;
                case "candle":
                    defaultRate = 5.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    // A single fire burn with 0.05, the smallest float argument any effect passes.
                    // At level 1 the emitter is flagged Expired.
                    particleSystem = new BurnParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), .05f, TimeSpan.FromSeconds(.5));
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);

                    if (detailLevel <= 1) 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "rockettrail":
                    defaultRate = 25.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }
                    // Matches fireball except that its smoke plume gets 1 second instead of 0.15
                    // and NonPremultiplied blending.
                    particleSystem = new TrailingGlowParticleSystem(graphics, particleEffect, AssetManager.GetParticle("fire"), .25f, TimeSpan.FromSeconds(.15));
                    pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    if (detailLevel > 1)
                    {
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("smoke"), .25f, TimeSpan.FromSeconds(1), BlendState.NonPremultiplied);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "coinfountain":
                    defaultRate = 5.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    // coinfountain, crossfountain and lightningfountain follow one pattern. At
                    // level 1 no system is added and the emitter is flagged Expired, so it holds
                    // nothing and leaves the list on the next Update. The rate computed above is
                    // used only from level 2.
                    if (detailLevel > 1)
                    {
                        particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("coin"), .25f, TimeSpan.FromSeconds(1), BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "crossfountain":
                    defaultRate = 5.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    if (detailLevel > 1)
                    {
                        // Same pattern as coinfountain, with the cross particle.
                        particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("cross"), .25f, TimeSpan.FromSeconds(1), BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "lightningfountain":
                    defaultRate = 5.0f;

                    if (detailLevel > 3)
                    {
                        defaultRate = defaultRate * 2;
                    }
                    else if (detailLevel < 3)
                    {
                        defaultRate = defaultRate / 2;
                    }

                    if (detailLevel > 1)
                    {
                        // Same pattern as coinfountain, with the lightning particle.
                        particleSystem = new FountainParticleSystem(graphics, particleEffect, AssetManager.GetParticle("lightning"), .25f, TimeSpan.FromSeconds(1), BlendState.Additive);
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                case "bloodsplatter":
                    // The only effect whose rate is not scaled: it is a flat 10 at every level
                    // from 2 up. Level 1 gets no system and an Expired emitter.
                    if (detailLevel > 1)
                    {
                        defaultRate = 10.0f;
                        particleSystem = new PlumeParticleSystem(graphics, particleEffect, AssetManager.GetParticle("bloodsplat"), 1.0f, TimeSpan.FromSeconds(1));
                        pEmitter.AddSystemStandard(particleSystem, defaultRate, timeToExpire);
                    }
                    else 
                    {
                        pEmitter.Expired = true;
                    }

                    break;
                default:
                    // Unknown names land here after the emitter was created but before it is
                    // attached or registered, so the manager keeps no trace of it.
                    throw new ArgumentException();
            }

            // Attachment needs a non-null model. The overload that passes mode 0 sends null and
            // skips this block, but calling this method with mode above 0 and a null model throws
            // NullReferenceException. The emitter is flagged IsAttached before the model receives
            // it with the given offset.
            if (mode > 0)
            {
                pEmitter.IsAttached = true;
                model.AddParticle(pEmitter, offset);
            }

            // Registration puts the emitter under Update and Draw. Emitters flagged Expired in the
            // switch are still added, and get one Update before being dropped.
            if (detailLevel > 0)
            {
                
                particleEmitterEntities.Add(pEmitter);               
            }
            else 
            {
                pEmitter.Expired = true;
            }
            
            // Callers get the emitter even when it is already flagged Expired; null comes only
            // from the detail-0 early return.
            return pEmitter;
        }

        /// <summary>
        /// Builds a new list of the emitters whose Expired is false and swaps it in, keeping their
        /// order. This allocates a new list on every Update.
        /// </summary>
        void KillDeadParticleEmitters()
        {
            particleEmitterEntities = particleEmitterEntities.Where(p => p.Expired == false).ToList();

        }
    }
}
