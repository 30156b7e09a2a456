/*
 * Base of every unit that fights: heroes, creeps, towers and cities. It holds health, the owning
 * hero, the controller, the unit's abilities (keyed by the names the controllers send, such as
 * "Hero Attack") and its modifiers. Update ticks every ability and every modifier and drops the
 * modifiers that have expired; nothing else does. Modifiers may be added from the projectile
 * worker threads, so the list is guarded by a lock and read through snapshots. AddModifiers is
 * the one place where a ModifierInfo's Type becomes a modifier object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.Abilities;

namespace PoniesVsDragons
{
    class UnitModel : BasicModel
    {
        #region Factories
        /// <summary>
        /// The ability classes by the names the controllers, AIs and upgrades use. AddAbility makes
        /// a new instance for each unit, since every instance keeps its own cooldown.
        /// </summary>
        private static readonly Dictionary<string, Func<Ability>> abilityFactory = new Dictionary<string, Func<Ability>>()
        {
            { "Hero Attack", () => new HeroAttack() },
            { "Rainbow Laser", () => new RainbowLaser() },
            { "Group Heal", () => new GroupHeal() },
            { "Firebreath", () => new Firebreath() },
            { "Roar", () => new Roar() },
            { "Dash", () => new Dash() },
            { "Build Tower", () => new BuildTower() },
            { "Creep Attack", () => new CreepAttack() },
            { "Tower Attack", () => new TowerAttack() },
            { "Healing Aura", () => new HealingAura() },
            { "Spawn Creeps", () => new SpawnCreeps() },
            { "Rocket", () => new Rocket() },
            { "Explode", () => new Explode() },
            { "Morale", () => new Morale() },
            { "Antimorale", () => new Antimorale() },
        };

        /// <summary>
        /// The modifier classes by ModifierInfo.Type, as written in gameoptions.xml and
        /// upgrades.xml. A type missing here (for example SpawnCreeps, which City takes out
        /// itself) is skipped by AddModifiers.
        /// </summary>
        private static readonly Dictionary<string, Func<UnitModel, ModifierInfo, UnitModifier>> modifierFactory = new Dictionary<string, Func<UnitModel, ModifierInfo, UnitModifier>>()
        {
            { "Damage", (unit, info) => new HealthModifier(unit, info) },
            { "Heal", (unit, info) => new HealthModifier(unit, info) },
            { "Stun", (unit, info) => new StunModifier(unit, info) },
            { "Fear", (unit, info) => new FearModifier(unit, info) },
            { "Speed", (unit, info) => new SpeedModifier(unit, info) },
            { "AbilityDamage", (unit, info) => new AbilityDamageModifier(unit, info) },
            { "Gold", (unit, info) => new GoldModifier(unit, info) },
            { "OvertimeGold", (unit, info) => new OvertimeGoldModifier(unit, info) },
            { "OvertimeHealth", (unit, info) => new OvertimeHealthModifier(unit, info) },
            { "MaxHealth", (unit, info) => new MaxHealthModifier(unit, info) },
            { "Cooldown", (unit, info) => new CooldownModifier(unit, info) },
            { "Respawn", (unit, info) => new RespawnModifier(unit, info) },
        };
        #endregion

        #region Member Variables
        /// <summary>
        /// Subclasses fill this in their constructors; upgrades add to it through AddAbility.
        /// </summary>
        protected Dictionary<string, Ability> abilities;
        /// <summary>
        /// AudioManager key played by Die.
        /// </summary>
        protected string deathSound;
        /// <summary>
        /// AudioManager key a subclass may announce on death (City plays it itself).
        /// </summary>
        protected string deathAnnounce;
        /// <summary>
        /// Seconds a unit stays dead before it may come back. Only heroes respawn; every other unit
        /// passes 0.
        /// </summary>
        protected float deathCooldown;

        private float health;
        private int maxHealth;
        private Hero owner;
        private IInputHandler controller;
        private int stuns;
        private int fears;
        private List<UnitModifier> modifiers;
        /// <summary>
        /// Guards modifiers: projectile hits add modifiers from worker threads.
        /// </summary>
        private readonly object modifierLock = new object();
        #endregion

        #region Initialization
        /// <summary>
        /// Starts at full health with no abilities and no modifiers. A hero passes null as its
        /// owner and becomes its own owner.
        /// </summary>
        /// <param name="health">Both the starting and the maximum health</param>
        /// <param name="owner">The hero this unit fights for; null for a hero itself</param>
        /// <param name="deathCooldown">Seconds before the unit may respawn; 0 if it never does</param>
        public UnitModel(Model model, ModelManager modelManager, Vector3 position, int health,
            float maxSpeed, Hero owner, float deathCooldown)
            : base(model, modelManager, position, maxSpeed)
        {
            this.maxHealth = health;
            this.health = health;
            this.owner = owner ?? this as Hero;
            this.deathCooldown = deathCooldown;
            abilities = new Dictionary<string, Ability>();
            modifiers = new List<UnitModifier>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Never above MaxHealth, but free to drop below zero: zero or less means dead.
        /// </summary>
        public virtual float Health
        {
            get { return health; }
            set { health = Math.Min(value, maxHealth); }
        }

        public int MaxHealth
        {
            get { return maxHealth; }
            set { maxHealth = value; }
        }

        /// <summary>
        /// The hero this unit fights for; a hero is its own owner.
        /// </summary>
        public Hero Owner
        {
            get { return owner; }
        }

        public IInputHandler Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        /// <summary>
        /// Number of stuns on the unit. While above zero it neither moves nor uses abilities.
        /// </summary>
        public int Stuns
        {
            get { return stuns; }
            set { stuns = value; }
        }

        /// <summary>
        /// Number of fears on the unit. While above zero it moves the opposite way to the one it is
        /// told.
        /// </summary>
        public int Fears
        {
            get { return fears; }
            set { fears = value; }
        }

        /// <summary>
        /// Milliseconds added to the cooldown of the abilities that use AdjustedTimeToUse: the sum
        /// of the CooldownDelta of every live CooldownModifier, negative when shortened.
        /// </summary>
        public int CooldownAdjustment
        {
            get
            {
                return (int)Modifiers.OfType<CooldownModifier>().Where(m => !m.IsDead).Sum(m => m.CooldownDelta);
            }
        }

        /// <summary>
        /// A snapshot of the modifiers on the unit, safe to enumerate while others are added.
        /// </summary>
        public IEnumerable<UnitModifier> Modifiers
        {
            get
            {
                lock (modifierLock)
                {
                    return modifiers.ToList();
                }
            }
        }

        public Dictionary<string, Ability> Abilities
        {
            get { return abilities; }
        }
        #endregion

        #region Abilities
        /// <summary>
        /// Gives the unit a new ability by name, for example "Rocket". An empty or unknown name
        /// adds nothing, and an ability the unit already has is kept as it is.
        /// </summary>
        public void AddAbility(string abilityName)
        {
            Func<Ability> create;
            if (!string.IsNullOrEmpty(abilityName) && !abilities.ContainsKey(abilityName)
                && abilityFactory.TryGetValue(abilityName, out create))
            {
                abilities[abilityName] = create();
            }
        }

        /// <summary>
        /// True when the unit has the ability and it has no cooldown left.
        /// </summary>
        public bool CanUseAbility(string abilityName)
        {
            Ability ability;
            return abilities.TryGetValue(abilityName, out ability) && ability.TimeToUse <= TimeSpan.Zero;
        }

        /// <summary>
        /// Handler for a controller's UseAbility event. Nothing happens while stunned or while the
        /// named ability is missing or cooling down. An event with a Target uses the targeted
        /// activation.
        /// </summary>
        public void UseAbility(object sender, PoniesVsDragonsEventArgs e)
        {
            if (stuns > 0 || !CanUseAbility(e.AbilityName))
            {
                return;
            }

            Ability ability = abilities[e.AbilityName];
            if (e.Target != null)
            {
                ability.Activate(this, e.Target, modelManager);
            }
            else
            {
                ability.Activate(this, modelManager);
            }
        }
        #endregion

        #region Movement
        /// <summary>
        /// Handler for a controller's MoveUnit event. Delta is a direction on the ground, X along
        /// world X and Y along world Z; the unit turns toward it and steps MaxSpeed along it. A
        /// stunned unit stays put, and a feared one runs the opposite way.
        /// </summary>
        public virtual void Move(object sender, PoniesVsDragonsEventArgs e)
        {
            if (stuns > 0)
            {
                return;
            }

            Vector2 direction = e.Delta;
            if (fears > 0)
            {
                direction = -direction;
            }
            if (direction == Vector2.Zero)
            {
                return;
            }

            // Facing f points along (sin f, cos f), so the facing of (x, z) is Atan2(x, z).
            DesiredFacing = (float)Math.Atan2(direction.X, direction.Y);
            Position += new Vector3(direction.X, 0, direction.Y) * maxSpeed;
        }

        /// <summary>
        /// Turns the unit by the given angle from its current facing; Update eases it round.
        /// </summary>
        public void RotateByRadians(float radians)
        {
            DesiredFacing = Facing + radians;
        }

        public void RotateByDegrees(float degrees)
        {
            RotateByRadians(MathHelper.ToRadians(degrees));
        }
        #endregion

        #region Modifiers
        /// <summary>
        /// Safe to call from any thread. The modifier takes effect on the unit's next Update.
        /// </summary>
        public void AddModifier(UnitModifier modifier)
        {
            lock (modifierLock)
            {
                modifiers.Add(modifier);
            }
        }

        /// <summary>
        /// Turns each ModifierInfo into its modifier by Type and adds it; types no modifier class
        /// takes are skipped. Safe to call from any thread.
        /// </summary>
        public virtual void AddModifiers(List<ModifierInfo> modifierList)
        {
            foreach (ModifierInfo info in modifierList)
            {
                Func<UnitModel, ModifierInfo, UnitModifier> create;
                if (modifierFactory.TryGetValue(info.Type, out create))
                {
                    AddModifier(create(this, info));
                }
            }
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Eases the facing and animates (BasicModel), counts down every ability, then runs every
        /// modifier and drops those that have expired.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            foreach (Ability ability in abilities.Values)
            {
                ability.Update(gameTime);
            }

            foreach (UnitModifier modifier in Modifiers)
            {
                modifier.Update(gameTime);
            }

            lock (modifierLock)
            {
                modifiers.RemoveAll(m => m.IsDead);
            }
        }

        /// <summary>
        /// Plays the unit's death sound where it stands, then lets attached particles expire.
        /// </summary>
        public override void Die(GameTime gameTime)
        {
            AudioManager.GetInstance().PlaySoundControlled(deathSound, Position);
            base.Die(gameTime);
        }
        #endregion
    }
}
