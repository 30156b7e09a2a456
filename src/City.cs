/*
 * Models a city building that carries a healing aura and pays gold to the opposing hero when it is
 * destroyed. A team's main city also gets a shield and creep spawning. It ignores health changes,
 * keeping its shield, until it is the last city its owner has in ModelManager.Cities; at that
 * point Update lets the shield expire. Modifiers of type SpawnCreeps are taken out before the rest
 * reach the base class and are counted in ExtraCreeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.Abilities;

namespace PoniesVsDragons
{
    /// <summary>
    /// City which must supply a certain amount of gold before it will be defeated
    /// Note: City counts as a building, for functionality's sake.
    /// </summary>
    class City : UnitModel
    {
        private bool isMain;
        /// <summary>
        /// Sum of the SpawnCreeps modifier values received, each truncated to an int.
        /// </summary>
        private int extraCreeps;
        /// <summary>
        /// Created only for a main city; for other cities it stays null.
        /// </summary>
        private ParticleEmitterEntity shield;
        private bool shieldUp;
        public int ExtraCreeps
        {
            get { return extraCreeps; }
        }
        public City(Model model, ModelManager modelManager, Vector3 position, int health, Hero owner, bool isMain = false) 
            : base(model, modelManager, position, health, 0, owner, 0)
        {
            this.isMain = isMain;
            abilities = new Dictionary<string, Ability>();
            deathSound = "pony_city_death";
            extraCreeps = 0;
            abilities.Add("Healing Aura", new HealingAura());
            if (isMain)
            {
                // The shield effect gets TimeSpan.MaxValue, so it lasts until Update sets
                // StartExpiring.
                shield = modelManager.ParticleManager.AddParticleEffectsRet("mainshield", TimeSpan.MaxValue, this, 
                    new Vector3(0, 50, 0));
                shieldUp = true;
                abilities.Add("Spawn Creeps", new SpawnCreeps());
            }
            // Faction picks the death announcement and the decorative effects: candles on a pony
            // main city, and for the other faction volcano smoke at height 180 on a main city or
            // 90 on any other city.
            if (owner.Faction == Faction.PONY)
            {
                deathAnnounce = "cupcake";
                if (isMain)
                {
                    modelManager.ParticleManager.AddParticleEffects("candle", TimeSpan.MaxValue, this, new Vector3(0, 305, 50));
                    modelManager.ParticleManager.AddParticleEffects("candle", TimeSpan.MaxValue, this, new Vector3(40, 305, -25));
                    modelManager.ParticleManager.AddParticleEffects("candle", TimeSpan.MaxValue, this, new Vector3(-40, 305, -25));
                }
            }
            else
            {
                deathAnnounce = "volcano";
                if (isMain)
                    modelManager.ParticleManager.AddParticleEffects("volcanosmoke", TimeSpan.MaxValue, this, new Vector3(0, 180, 0));
                else
                    modelManager.ParticleManager.AddParticleEffects("volcanosmoke", TimeSpan.MaxValue, this, new Vector3(0, 90, 0));
            }
        }

        public override float Health
        {
            // Every write, whether heal or damage, is dropped for a main city while its owner has
            // any number of cities other than one; for example, with three cities left the new
            // value is ignored.
            set
            {
                //don't let this city get damaged, unless it isn't the main city OR IT IS the last city remaining
                if (isMain && modelManager.Cities.Where(c => c.Owner == Owner).Count() != 1)
                    return;
                else
                    base.Health = value;
            }
        }

        public bool IsMain
        {
            get
            {
                return isMain;
            }
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            //drop the shield once this is the last city
            if (isMain && shield != null && modelManager.Cities.Where(c => c.Owner == Owner).Count() == 1)
            {
                shield.StartExpiring = true;
            }
        }

        public override void Draw(Camera camera)
        {
            base.Draw(camera);
        }

        public override void Die(GameTime gameTime)
        {
            Hero enemy;
            // Gold goes to whichever of the two heroes does not own this city.
            if (Owner == modelManager.PlayerHero)
                enemy = modelManager.EnemyHero;
            else
                enemy = modelManager.PlayerHero;

            enemy.AddModifier(new GoldModifier(enemy, OptionManager.GetInstance().Cities.GoldOnKill));

            modelManager.ParticleManager.AddParticleEffects("buildinglost", Position + new Vector3(0, 100, 0), Facing, 0f, TimeSpan.FromSeconds(1));
            AudioManager.GetInstance().PlaySoundFull(deathAnnounce);
            base.Die(gameTime);
        }

        public override void AddModifiers(List<ModifierInfo> modifierList)
        {
            List<ModifierInfo> cleanedList = new List<ModifierInfo>();
            foreach (ModifierInfo info in modifierList)
            {
                // Example: a SpawnCreeps modifier of 2.7 adds 2 to extraCreeps and is not passed
                // on, while every other modifier reaches the base class unchanged.
                if (info.Type == "SpawnCreeps")
                    extraCreeps += (int)info.Value;
                else
                    cleanedList.Add(info);
            }
            base.AddModifiers(cleanedList);
        }
    }
}
