/*
 * Drives the computer's hero by raising the same move and ability events a player's input handler
 * would raise. Update runs every frame: on timers it picks a new target and may buy an upgrade,
 * then it tries each ability whose conditions hold, and finally it steers toward the target when
 * that is far enough away. Targets are chosen by priority, from enemy heroes through towers and
 * creeps down to cities. Each command event is also re-raised on AllEvents, so one listener can
 * follow every command.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;


using PoniesVsDragons;

namespace PoniesVsDragons.InputHandling
{
    /// <summary>
    /// An AI controller used by the computer to control the
    /// enemy hero unit.
    /// </summary>
    class HeroAIController : IInputHandler
    {
        private UnitModel unit;
        private UnitModel target;
        /// <summary>
        /// Read from the options once, when the controller is built; it limits attacks and target
        /// picks, and half of it sets the distance at which the hero starts moving.
        /// </summary>
        private float RANGE = OptionManager.GetInstance().Abilities["hero attack"].Range;
        private ModelManager modelManager;

        private TimeSpan timeSinceLastTargetChange;
        private TimeSpan timeToChangeTarget;

        private Random r;

        private TimeSpan timeSinceLastUpgradeCheck;
        private TimeSpan timeToCheckForUpgrades;

        /// <summary>
        /// A 60 degree turn about the vertical axis, used to steer around a tower ahead.
        /// </summary>
        private static Matrix rotationMatrix = Matrix.CreateRotationY((float)Math.PI / 3f);
        private static Quaternion rotation = Quaternion.CreateFromRotationMatrix(rotationMatrix);

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="unit">Hero unit associated with this controller.</param>
        /// <param name="modelManager"></param>
        public HeroAIController(UnitModel unit, ModelManager modelManager)
        {
            this.unit = unit;
            this.modelManager = modelManager;

            this.timeToChangeTarget = TimeSpan.FromSeconds(1);
            // Starting at the full interval lets the first Update with nonzero elapsed time pick a
            // target at once, where the upgrade timer starts at zero and waits its full 3 seconds.
            this.timeSinceLastTargetChange = this.timeToChangeTarget;

            this.timeToCheckForUpgrades = TimeSpan.FromSeconds(3);

            this.r = new Random();
            this.SubscribeToAllEvents();
        }

        /// <summary>
        /// Give some commands to our wonderful hero!
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            this.timeSinceLastTargetChange += gameTime.ElapsedGameTime;
            // Strictly greater, so a new target is picked slightly more than once per second,
            // depending on frame length.
            if (this.timeSinceLastTargetChange > this.timeToChangeTarget)
            {
                this.ChooseTarget();
                this.timeSinceLastTargetChange = TimeSpan.Zero;
            }

            this.timeSinceLastUpgradeCheck += gameTime.ElapsedGameTime;
            if (this.timeSinceLastUpgradeCheck > this.timeToCheckForUpgrades)
            {
                this.ConsiderUpgrades();
                this.timeSinceLastUpgradeCheck = TimeSpan.Zero;
            }


            if (unit.CanUseAbility("Build Tower"))
            {
                this.FireUseAbility(gameTime, "Build Tower");
            }

            if (unit.CanUseAbility("Antimorale"))
            {
                this.FireUseAbility(gameTime, "Antimorale");
            }

            if (unit.CanUseAbility("Morale"))
            {
                this.FireUseAbility(gameTime, "Morale");
            }

            if (unit.CanUseAbility("Group Heal"))
            {
                // Counts own creeps below half health that are within heal range; with 3 or more
                // the heal is used.
                int numPonies = modelManager.Creeps.Where(c => c.Owner == unit.Owner)
                    .Where(c => c.Health < c.MaxHealth * .5)
                    .Where(c => (c.Position - unit.Position).Length() < OptionManager.GetInstance().Abilities["group heal"].Range)
                    .Count();
                if (numPonies >= 3)
                {
                    this.FireUseAbility(gameTime, "Group Heal");
                }
            }

            // A second chance to heal: the hero also heals itself when its own health is below
            // half, whatever the creep count.
            if (unit.CanUseAbility("Group Heal") && unit.Health < unit.MaxHealth * .5)
            {
                this.FireUseAbility(gameTime, "Group Heal");
            }

            if (unit.CanUseAbility("Roar"))
            {
                // Roar is used only when at least 3 enemy creeps stand within roar range.
                int nearbyEnemyCreeps = modelManager.Creeps.Where(c => c.Owner != unit.Owner)
                    .Where(c => (c.Position - unit.Position).Length() < OptionManager.GetInstance().Abilities["roar"].Range)
                    .Count();
                if (nearbyEnemyCreeps >= 3)
                {
                    this.FireUseAbility(gameTime, "Roar");
                }
            }

            if (target != null && unit.CanUseAbility("Rainbow Laser"))
            {
                Vector3 toTarget = target.Position - unit.Position;
                if (toTarget.Length() < OptionManager.GetInstance().Abilities["rainbow laser"].Range)
                {
                    this.FireUseAbility(gameTime, "Rainbow Laser");
                }
            }

            if (target != null && unit.CanUseAbility("Firebreath"))
            {
                Vector3 toTarget = target.Position - unit.Position;
                if (toTarget.Length() < OptionManager.GetInstance().Abilities["firebreath"].Range)
                {
                    this.FireUseAbility(gameTime, "Firebreath");
                }
            }

            if (target != null)
            {
                Vector3 toTarget = target.Position - unit.Position;
                if (toTarget.Length() < this.RANGE)
                {
                    if (unit.CanUseAbility("Hero Attack"))
                    {
                        // Facing is measured as Atan2 of the X and Z offsets, the same form
                        // TowerInFront uses; a target 1 unit along X and 1 along Z gives about
                        // 0.785 radians.
                        float targetFacing = (float)(Math.Atan2(
                            target.Position.X - unit.Position.X, target.Position.Z - unit.Position.Z));
                        // The hero attacks only when it already faces the target within 0.01
                        // radians; otherwise it turns this frame and can attack on a later one.
                        if (targetFacing > unit.Facing - .01f && targetFacing < unit.Facing + .01f)
                        {
                            this.FireUseAbility(gameTime, "Hero Attack");
                        } else
                        {
                            unit.DesiredFacing = targetFacing;
                        }
                    }
                }
            }

            if (target != null)
            {
                // Movement starts only beyond half the attack range, so a hero within range but
                // more than half of it away can both attack and keep closing in.
                if ((target.Position - unit.Position).Length() > (this.RANGE / 2))
                {
                    if (unit.CanUseAbility("Dash"))
                    {
                        this.FireUseAbility(gameTime, "Dash");
                    }

                    Vector3 targetPosition = Pathfinder.GetMovementPoint(unit.Position, target.Position);
                    // The Y part is dropped before normalizing, so the move is flat and of unit
                    // length; the X and Z parts become the move event's 2D vector.
                    Vector3 pathDirection = new Vector3(targetPosition.X - unit.Position.X, 0,
                        targetPosition.Z - unit.Position.Z);
                    pathDirection.Normalize();

                    if (TowerInFront())
                    {
                        pathDirection = Vector3.Transform(pathDirection, rotation);
                    }

                    this.FireMoveUnit(gameTime, new Vector2(pathDirection.X, pathDirection.Z));
                }
            }
        }

        /// <summary>
        /// Looks at a point 70 units ahead along the current facing and reports true if any tower,
        /// of either side, lies within 150 units of it.
        /// </summary>
        private bool TowerInFront()
        {
            Vector3 towerRadarLocation = new Vector3();
            towerRadarLocation.X = (float)Math.Sin(unit.Facing) * 70;
            towerRadarLocation.Z = (float)Math.Cos(unit.Facing) * 70;
            Vector3 objectAhead = unit.Position + towerRadarLocation;

            foreach (Tower tower in modelManager.Towers)
            {
                if (Math.Abs((tower.Position - objectAhead).Length()) < 150)
                {
                    return true;
                }
            }

            return false;
        }
        #region Events
        /// <summary>
        /// Each command event gets FireAnyEvent as a handler, which is how every command reaches
        /// AllEvents.
        /// </summary>
        private void SubscribeToAllEvents()
        {
            this.PauseLevel += this.FireAnyEvent;
            this.QuitLevel += this.FireAnyEvent;
            this.MoveUnit += this.FireAnyEvent;
            this.UseAbility += this.FireAnyEvent;
            this.ToggleUpgrades += this.FireAnyEvent;
        }

        public event EventHandler<PoniesVsDragonsEventArgs> AllEvents;

        public event EventHandler<PoniesVsDragonsEventArgs> QuitLevel;

        public event EventHandler<PoniesVsDragonsEventArgs> PauseLevel;

        public event EventHandler<PoniesVsDragonsEventArgs> MoveUnit;

        public event EventHandler<PoniesVsDragonsEventArgs> UseAbility;

        public event EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;

        private void FireQuitLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.QUIT);

            QuitLevel.Invoke(this, e);
        }

        private void FirePauseLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.PAUSE);

            PauseLevel.Invoke(this, e);
        }

        private void FireMoveUnit(GameTime gameTime, Vector2 delta)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.MOVE, delta);

            MoveUnit.Invoke(this, e);
        }

        private void FireUseAbility(GameTime gameTime, string abilityName)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);
            // The current target goes with every ability event and may be null when no target has
            // been chosen.
            e.Target = this.target;

            if (UseAbility != null)
            {
                UseAbility.Invoke(this, e);
            }
        }

        private void FireOpenUpgrades(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.UPGRADES);

            ToggleUpgrades.Invoke(this, e);
        }

        private void FireAnyEvent(Object sender, PoniesVsDragonsEventArgs e)
        {
            if (AllEvents != null)
            {
                AllEvents.Invoke(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Picks by priority: the nearest enemy hero if within attack range, else the nearest enemy
        /// tower in range, else the nearest enemy creep in range, else the nearest enemy city at
        /// any distance. The target is overwritten every call and becomes null if there is no enemy
        /// city.
        /// </summary>
        private void ChooseTarget()
        {
            UnitModel closestEnemy = modelManager.Heroes.Where(h => h.Owner != unit.Owner)
                .OrderBy(h => (h.Position - unit.Position).Length()).FirstOrDefault();
            if (closestEnemy != null)
            {
                Vector3 toHero = closestEnemy.Position - unit.Position;
                // Engage!
                if (toHero.Length() < this.RANGE)
                {
                    this.target = closestEnemy;
                    return;
                }
            }

            closestEnemy = modelManager.Towers.Where(t => t.Owner != unit.Owner)
                .OrderBy(t => (t.Position - unit.Position).Length()).FirstOrDefault();
            if (closestEnemy != null)
            {
                Vector3 toTower = closestEnemy.Position - unit.Position;
                if (toTower.Length() < this.RANGE)
                {
                    this.target = closestEnemy;
                    return;
                }
            }

            closestEnemy = modelManager.Creeps.Where(c => c.Owner != unit.Owner)
                .OrderBy(c => (c.Position - unit.Position).Length()).FirstOrDefault();
            // Engage!
            if (closestEnemy != null)
            {
                if ((closestEnemy.Position - unit.Position).Length() < this.RANGE)
                {
                    this.target = closestEnemy;
                    return;
                }
            }

            this.target = modelManager.Cities.Where(c => c.Owner != unit.Owner)
                .OrderBy(c => (c.Position - unit.Position).Length()).FirstOrDefault();
        }

        /// <summary>
        /// Analyze all the different upgrades the hero can currently buy and choose
        /// one to purchase. The random number is used to ensure that we don't always
        /// just choose the first upgrade.
        /// </summary>
        private void ConsiderUpgrades()
        {
            // Keeps only upgrades still available to this owner before picking one.
            UpgradeManager upgradeManager = UpgradeManager.GetInstance();
            List<UpgradeInfo> allUpgrades = upgradeManager.GetUpgradesForFaction(unit.Owner.Faction);
            allUpgrades = allUpgrades.Where(u => upgradeManager.IsUpgradeAvailable(unit.Owner, u.Name)).ToList();
            // Draws from -1 up to count - 1, where -1 means buy nothing; with 3 upgrades each of
            // -1, 0, 1 and 2 has a one in four chance. With no upgrades the draw is always -1, so
            // the list is never indexed.
            int decision = r.Next(-1, allUpgrades.Count);

            if (decision != -1 && allUpgrades[decision].Cost <= unit.Owner.Gold)
            {
                // Units that already exist get the upgrade only when the purchase succeeds, and
                // the event is then written to the log.
                if (upgradeManager.PurchaseUpgrade(unit.Owner, allUpgrades[decision].Name))
                {
                    modelManager.AddUpgradeToExistingUnits(allUpgrades[decision], allUpgrades[decision].UnitType);
                    Logger.AddMessage("Hero AI has purchased " + allUpgrades[decision].Name, MessageType.GAME_EVENT);
                }
            }
        }
    }
}
