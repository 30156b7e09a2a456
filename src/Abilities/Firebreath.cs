/*
 * Deals area damage in front of a unit in six pulses, 0.2 seconds apart. Either Activate overload
 * checks the cooldown, plays the faction's sound and taunt, fixes a damage center 200 units ahead
 * of the unit (along its facing, or toward a target), starts a particle effect, and stores the
 * activator, model manager and ability settings in fields. Update then counts down the interval,
 * and on each pulse applies a HealthModifier to every enemy-owned creep, hero, tower and city
 * within info.Range of that center. The damage is scaled by the activator's matching damage
 * modifiers. Update only fires after an Activate call has filled those fields and set isFiring.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.Abilities
{
	/// <summary>
	/// Causes enemies gathered around a target area to suffer damage.
	/// </summary>
	class Firebreath : Ability
	{
		private AudioManager audioManager;
		private bool isFiring;
		private TimeSpan firingInterval;
		/// <summary>
		/// Pulses still to deal. Activation sets it to 6 and each pulse takes one away.
		/// </summary>
		private int repeatsLeft;
		/// <summary>
		/// Fixed world-space center of the damage circle. Units are tested against this point, not
		/// against the activator's current position, so the fire stays where it was breathed.
		/// </summary>
		private Vector3 origin;

		private UnitModel activator;
		private ModelManager modelManager;
		private AbilityInfo info;

		public Firebreath()
		{
			this.timeToUse = TimeSpan.Zero;
			this.audioManager = AudioManager.GetInstance();
		}

		public override string Name
		{
			get { return "firebreath"; }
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
			if (isFiring)
			{
				firingInterval -= gameTime.ElapsedGameTime;

				// Only one pulse can fire per frame, and the interval is reset to a full 0.2 s
				// instead of carrying over the overshoot. The first pulse lands about 0.2 s after
				// activation and the sixth about 1.2 s after it.
				if (repeatsLeft > 0 && firingInterval <= TimeSpan.Zero)
				{
					repeatsLeft--;
					firingInterval = TimeSpan.FromSeconds(0.2);

					//calculate damage multipliers
					var damageModifiers = activator.Modifiers.Where(m => m is AbilityDamageModifier)
															 .Cast<AbilityDamageModifier>()
															 .Where(m => m.Ability == Name);
					// Matching modifiers multiply together. For example, values 1.5 and 2 give
					// damageMod 3. The Count check keeps the seedless Aggregate from throwing on
					// an empty sequence, so with no modifiers the multiplier stays 1.
					float damageMod = 1.0f;

					if (damageModifiers.Count() > 0)
						damageMod = damageModifiers.Select(m => m.Value).Aggregate((i, j) => i*j);

					//damage the enemies
					foreach (Creep c in modelManager.Creeps.Where(c => c.Owner != activator.Owner))
					{
						// Full 3D distance, so height difference counts too. The strict less-than
						// test means a unit at exactly Range takes no damage.
						Vector3 distance = c.Position - origin;

						// Damage per pulse is the first configured modifier value times damageMod,
						// negated. For example, value 10 with damageMod 3 adds a -30 health
						// modifier on each of up to six pulses.
						if (distance.Length() < info.Range)
							c.AddModifier(new HealthModifier(c, -info.Modifiers[0].Value * damageMod));
					}

					foreach (Hero h in modelManager.Heroes.Where(h => h.Owner != activator.Owner))
					{
						Vector3 distance = h.Position - origin;

						if (distance.Length() < info.Range)
							h.AddModifier(new HealthModifier(h, -info.Modifiers[0].Value * damageMod));
					}

					foreach (Tower t in modelManager.Towers.Where(t => t.Owner != activator.Owner))
					{
						Vector3 distance = t.Position - origin;

						if (distance.Length() < info.Range)
							t.AddModifier(new HealthModifier(t, -info.Modifiers[0].Value * damageMod));
					}

					foreach (City c in modelManager.Cities.Where(c => c.Owner != activator.Owner))
					{
						Vector3 distance = c.Position - origin;

						if (distance.Length() < info.Range)
							c.AddModifier(new HealthModifier(c, -info.Modifiers[0].Value * damageMod));
					}
				}

				// Firing stops once all pulses are spent; the stored fields stay until the next
				// activation overwrites them.
				if (repeatsLeft <= 0)
					isFiring = false;
			}

			base.Update(gameTime);
		}

		public override void Activate(UnitModel activator, ModelManager modelManager)
		{
			// Activation is ignored while any cooldown remains; a successful one restarts the
			// cooldown from AdjustedTimeToUse.
			if (timeToUse <= TimeSpan.Zero)
			{
				// Sound names are looked up by the owner's faction name in lower case.
				audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
				audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].TauntName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
				timeToUse = AdjustedTimeToUse(activator);

				//Calculate the direction faced by the player
				origin = activator.Position;
				// Facing is read with sine on X and cosine on Z. A facing of 0 puts the center 200
				// units along +Z.
				origin.X += (float)Math.Sin(activator.Facing) * 200;
				origin.Z += (float)Math.Cos(activator.Facing) * 200;

				//Add particle effect
				Vector3 offset = new Vector3();
				offset.X = (float)Math.Sin(activator.Facing) * 70;
				offset.Z = (float)Math.Cos(activator.Facing) * 70;
				// The visual starts 70 units ahead and 80 units up, nearer the unit than the
				// 200-unit damage center.
				offset.Y = 80;

				modelManager.ParticleManager.AddParticleEffects("firebreath", activator.Position + offset,
					activator.Facing, 10f, TimeSpan.FromSeconds(0.5));

				//Give some of the variables to the class scope
				this.activator = activator;
				this.info = OptionManager.GetInstance().Abilities[Name];
				this.modelManager = modelManager;
				isFiring = true;
				// Activating again after the cooldown restarts a full set of six pulses.
				repeatsLeft = 6;
				firingInterval = TimeSpan.FromSeconds(0.2);
			}
		}

		public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
		{
			if (timeToUse <= TimeSpan.Zero)
			{
				audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
				audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].TauntName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
				timeToUse = AdjustedTimeToUse(activator);

				//Calculate the target angle
				Vector3 distance = target.Position - activator.Position;
				// Atan2(X, Z) matches the sine/cosine convention used for facing. A target
				// straight along +X gives π/2, so the center lands 200 units along +X whatever the
				// target's real distance.
				float angle = (float)Math.Atan2(distance.X, distance.Z);

				//Add particle effect
				Vector3 offset = new Vector3((float)Math.Sin(angle) * 70, 80, (float)Math.Cos(angle) * 70);
				origin = activator.Position;
				origin.X += (float)Math.Sin(angle) * 200;
				origin.Z += (float)Math.Cos(angle) * 200;

				modelManager.ParticleManager.AddParticleEffects("firebreath", activator.Position + offset,
					angle, 10f, TimeSpan.FromSeconds(0.75));

				//Give some of the variables to the class scope
				this.activator = activator;
				this.info = OptionManager.GetInstance().Abilities[Name];
				this.modelManager = modelManager;
				isFiring = true;
				repeatsLeft = 6;
				firingInterval = TimeSpan.FromSeconds(0.2);
			}
		}
	}
}
