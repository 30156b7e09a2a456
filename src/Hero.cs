/*
 * The unit each side plays: its own owner, carrying the faction, the gold and the hero abilities.
 * It starts with 1000 gold, earns GoldRegenRate gold a second while alive and regains health
 * through a persistent OvertimeHealthModifier. Death and respawn are driven by ModelManager:
 * Die pays the other hero and starts the respawn timer, which Update counts down while the hero
 * is dead; once ReadyToRespawn, ModelManager calls Revive and puts the hero back at its spawn
 * point. While dead the hero ignores health changes and does not move, so its health stays at or
 * below zero until Revive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons
{
    class Hero : UnitModel
    {
        #region Member Variables
        /// <summary>
        /// Gold a hero has when the match starts (How To Play: "You start with 1000 gold").
        /// </summary>
        private const float STARTING_GOLD = 1000f;

        private Faction faction;
        private float gold;
        private float goldRegenRate;
        private bool alive;
        private float remainingRespawnTime;
        /// <summary>
        /// Health this hero's Group Heal restores on top of the option's amount; nothing raises
        /// it yet, so it stays 0.
        /// </summary>
        private float additionalGroupHealHealth;
        private List<string> hudAbilities;
        #endregion

        #region Initialization
        /// <summary>
        /// Both factions get Hero Attack, Build Tower and Dash; a pony adds Rainbow Laser and
        /// Group Heal, a dragon Firebreath and Roar. HudAbilities lists every ability but Hero
        /// Attack in key order: Build Tower (1), then the faction's two (2 and 3), then Dash (4).
        /// </summary>
        /// <param name="deathCooldown">Seconds the hero stays dead before respawning</param>
        public Hero(Model model, ModelManager modelManager, Vector3 position, int health, float maxSpeed,
            float deathCooldown, Faction faction)
            : base(model, modelManager, position, health, maxSpeed, null, deathCooldown)
        {
            HeroOptions options = OptionManager.GetInstance().Heroes;
            this.faction = faction;
            alive = true;
            gold = STARTING_GOLD;
            goldRegenRate = options.GoldRegenRate;
            deathSound = faction.ToString().ToLower() + "_hero_death";

            hudAbilities = new List<string>();
            AddAbility("Hero Attack");
            AddAbility("Build Tower");
            hudAbilities.Add("Build Tower");
            if (faction == Faction.PONY)
            {
                AddAbility("Rainbow Laser");
                AddAbility("Group Heal");
                hudAbilities.Add("Rainbow Laser");
                hudAbilities.Add("Group Heal");
            }
            else if (faction == Faction.DRAGON)
            {
                AddAbility("Firebreath");
                AddAbility("Roar");
                hudAbilities.Add("Firebreath");
                hudAbilities.Add("Roar");
            }
            AddAbility("Dash");
            hudAbilities.Add("Dash");

            AddModifier(new OvertimeHealthModifier(this, TimeSpan.Zero, options.HealthRegenRate, true));
        }
        #endregion

        #region Properties
        public Faction Faction
        {
            get { return faction; }
        }

        public float Gold
        {
            get { return gold; }
            set { gold = value; }
        }

        /// <summary>
        /// Health that GroupHeal adds to the option's heal amount when this hero casts it.
        /// </summary>
        public float AdditionalGroupHealHealth
        {
            get { return additionalGroupHealHealth; }
        }

        /// <summary>
        /// Keys of Abilities in the order of the HUD's icons.
        /// </summary>
        public List<string> HudAbilities
        {
            get { return hudAbilities; }
        }

        /// <summary>
        /// Health gained per second: the sum of the live OvertimeHealthModifiers, the hero's own
        /// regeneration included.
        /// </summary>
        public float HealthRegenRate
        {
            get { return Modifiers.OfType<OvertimeHealthModifier>().Where(m => !m.IsDead).Sum(m => m.HealthDelta); }
        }

        /// <summary>
        /// While dead, health stays where it fell, so heals and regeneration cannot lift it.
        /// </summary>
        public override float Health
        {
            set
            {
                if (alive)
                {
                    base.Health = value;
                }
            }
        }

        public bool Alive
        {
            get { return alive; }
        }

        /// <summary>
        /// True only for a dead hero whose respawn time has run out.
        /// </summary>
        public bool ReadyToRespawn
        {
            get { return !alive && remainingRespawnTime <= 0; }
        }

        /// <summary>
        /// Seconds until the hero may respawn; 0 while alive.
        /// </summary>
        public float RemainingRespawnTime
        {
            get { return remainingRespawnTime; }
        }

        /// <summary>
        /// Seconds a death lasts: the death cooldown plus the RespawnDelta of every
        /// RespawnModifier (negative deltas shorten it).
        /// </summary>
        public float BaseRespawnTime
        {
            get { return deathCooldown + Modifiers.OfType<RespawnModifier>().Where(m => !m.IsDead).Sum(m => m.RespawnDelta); }
        }
        #endregion

        #region Death and Respawn
        /// <summary>
        /// Pays the other hero its GoldOnKill, starts the respawn timer and plays the death sound
        /// and taunt. Modifiers and abilities stay on the hero.
        /// </summary>
        public override void Die(GameTime gameTime)
        {
            alive = false;
            remainingRespawnTime = BaseRespawnTime;

            Hero enemy = (this == modelManager.PlayerHero) ? modelManager.EnemyHero : modelManager.PlayerHero;
            enemy.AddModifier(new GoldModifier(enemy, OptionManager.GetInstance().Heroes.GoldOnKill));

            AudioManager.GetInstance().PlaySoundControlled(faction.ToString().ToLower() + "_hero_death_taunt", Position);
            base.Die(gameTime);
        }

        /// <summary>
        /// Brings the hero back at full health. ModelManager then sets its position and facing.
        /// </summary>
        public void Revive()
        {
            alive = true;
            remainingRespawnTime = 0;
            Health = MaxHealth;
            AudioManager.GetInstance().PlaySoundControlled(faction.ToString().ToLower() + "_hero_spawn", Position);
        }
        #endregion

        #region Update
        /// <summary>
        /// A dead hero does not move.
        /// </summary>
        public override void Move(object sender, PoniesVsDragonsEventArgs e)
        {
            if (alive)
            {
                base.Move(sender, e);
            }
        }

        /// <summary>
        /// Earns gold while alive and counts the respawn time down while dead; abilities and
        /// modifiers tick either way.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (alive)
            {
                gold += goldRegenRate * seconds;
            }
            else
            {
                remainingRespawnTime = Math.Max(0, remainingRespawnTime - seconds);
            }
        }
        #endregion
    }
}
