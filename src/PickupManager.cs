/*
 * Spawns pickups at random map points on a timer and keeps them updated, spinning and drawn.
 * Update counts down timeToNextSpawn. At zero, SpawnNewPickup picks one of three kinds at random,
 * builds the pickup with a matching particle effect, re-rolls its position until ModelManager
 * accepts it, and adds it to the list. Every frame each pickup is updated and turned, and expired
 * ones are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PoniesVsDragons.Entities;


namespace PoniesVsDragons
{
    class PickupManager
    {

        private List<Pickup> pickups;
		private Random random;

		/// <summary>
		/// Starts at zero, so the first Update spawns a pickup at once.
		/// </summary>
		private TimeSpan timeToNextSpawn;

        private ModelManager modelManager;

        public PickupManager(ModelManager modelManager)
        {
            this.pickups = new List<Pickup>();
			this.random = new Random();
            this.modelManager = modelManager;
        }

        public List<Pickup> Pickups
        {
            get { return pickups; }
        }

		private Pickup SpawnNewPickup()
		{
			OptionManager opt = OptionManager.GetInstance();
			// The upper bound is exclusive, so type is 0, 1 or 2 and the default case is not
			// reached with this range.
			int type = random.Next(0, 3);
			string name;
			PickupType pickType;
			float value;

		    switch (type)
		    {
		        case 0:
					pickType = PickupType.Attack;
					value = opt.Pickups.AttackValue;
					name = "sword";
					break;
				case 1:
					pickType = PickupType.Gold;
					value = opt.Pickups.GoldValue;
					name = "coin";
					break;
				case 2:
					pickType = PickupType.Health;
					value = opt.Pickups.HealthValue;
					name = "health_potion";
					break;
				default:
					pickType = PickupType.None;
					value = 0;
					name = "null";
					break;
		    }

			//Assume a height of y = 0
		    Vector3 pos = new Vector3((float)(opt.Scene.MapWidth * random.NextDouble() - opt.Scene.MapHalfWidth),
		        0, (float)(opt.Scene.MapHeight * random.NextDouble() - opt.Scene.MapHalfHeight));

		    Pickup p = new Pickup(AssetManager.GetModel(name), modelManager, pos, 0.0f, pickType, value);
            Vector3 offset = new Vector3(0, 50, 0);

			p.Scale = 25f;

			//Add a particle effect for the pickup
			switch (type)
			{
			    case 0:
                    // The effect is tied to the pickup object for TimeSpan.MaxValue, 50 units
                    // above it.
                    modelManager.ParticleManager.AddParticleEffects("lightningfountain", TimeSpan.MaxValue,p,
			        offset);
                    break;
			    case 1:
                    modelManager.ParticleManager.AddParticleEffects("coinfountain", TimeSpan.MaxValue, p,
                    offset);
                    break;
			    case 2:
			        modelManager.ParticleManager.AddParticleEffects("crossfountain", TimeSpan.MaxValue, p,
			            offset);
			        break;
			    default:
			        break;
			}

			//Avoid spawning a pickup on the mid lane or impassable terrain.
			while (!modelManager.IsOutOfLane(p) || !modelManager.DoesNotCollide(p))
		        p.Position = new Vector3((float) (opt.Scene.MapWidth*random.NextDouble() - opt.Scene.MapHalfWidth),
		            0, (float) (opt.Scene.MapHeight*random.NextDouble() - opt.Scene.MapHalfHeight));
		    pickups.Add(p);
		    return p;
		}

        public void Update(GameTime gameTime)
        {
			timeToNextSpawn -= gameTime.ElapsedGameTime;

			if (timeToNextSpawn <= TimeSpan.Zero)
			{
				SpawnNewPickup();
				// The interval is read from options at every spawn, so a changed setting applies
				// from the next cycle.
				timeToNextSpawn = OptionManager.GetInstance().Pickups.SpawnInterval;
			}

			//Process pickups and remove expired ones.
			pickups.ForEach(p => { p.Update(gameTime); });
			// The turn is a fixed 0.05 radians per frame, so spin speed follows frame rate: about
			// 3 radians per second at 60 frames per second.
			pickups.ForEach(p => { p.Facing = p.Facing + 0.05f; });
			// A new list replaces the field, so a list taken earlier from Pickups no longer
			// reflects later additions or removals.
			pickups = pickups.Where(p => !p.Expired).ToList();
        }

        public void Draw(GameTime gameTime, Camera camera)
        {
            foreach (Pickup p in pickups)
                p.Draw(camera);
        }
    }
}
