using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace PoniesVsDragons
{
	/// <summary>
	/// A sentry building that automatically divides the attention of enemies among
	/// nearby allied units. Comes in two varieties, Pony and Dragon.
	/// </summary>
	class Tower : UnitModel
	{
		public Tower(Model model, ModelManager modelManager, Vector3 position, int health, Hero owner)
			: base(model, modelManager, position, health, 0f, owner, 0f)
		{
			this.abilities = new Dictionary<string, Abilities.Ability>()
			{
				{"Tower Attack", new Abilities.TowerAttack()},
			};

			this.deathSound = "pony_tower_death";

			//Add upgrades
			UpgradeManager.GetInstance().GetUpgradeAbilities(owner.Faction, typeof(Tower)).ToList().ForEach(s => { this.AddAbility(s); });
		}

		public void StartEffect()
		{
			if (Owner.Faction == Faction.DRAGON)
				modelManager.ParticleManager.AddParticleEffects("burningflame", TimeSpan.MaxValue, this, new Vector3(0, 180, 0));
			else
				modelManager.ParticleManager.AddParticleEffects("burninglight", TimeSpan.MaxValue, this, new Vector3(0, 180, 0));
		}

		public override void Die(GameTime gameTime)
		{
			//Add explosion before dying
			modelManager.ParticleManager.AddParticleEffects("buildinglost", Position + new Vector3(0, 100, 0), Facing, 0.0f, System.TimeSpan.FromSeconds(1));

			//Give the enemy gold
			Hero enemy = (Owner == modelManager.PlayerHero) ? modelManager.EnemyHero : modelManager.PlayerHero;
			enemy.AddModifier(new GoldModifier(enemy, OptionManager.GetInstance().Towers.GoldOnKill));

			base.Die(gameTime);
		}
	}
}
