/*
 * Steers one computer-controlled creep by raising input-style events instead of moving it
 * directly. Each Update re-picks a target at most about once per second. It turns toward the
 * target and raises an ability event when in attack range, and raises a move event toward it while
 * it is farther than half that range, bending the path 60 degrees when a tower sits just ahead.
 * Every specific event is forwarded into AllEvents, and the target field is shared by
 * ChooseTarget, Update and FireUseAbility.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.InputHandling
{
    /// <summary>
    /// responsible for taking control over 
    /// creeps 
    /// </summary>
    class CreepAIController : IInputHandler
    {
        /// <summary>
        /// Turn applied to the movement direction when a tower blocks the way: 60 degrees about the
        /// vertical Y axis, built once for all instances.
        /// </summary>
        private static Matrix rotationMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(60));
        private static Quaternion rotation = Quaternion.CreateFromRotationMatrix(rotationMatrix);
        private UnitModel unit;
        private UnitModel target;

        private ModelManager modelManager;

        private TimeSpan timeSinceLastTargetChange;
        private TimeSpan timeToChangeTarget;

        /// <summary>
        /// Attack range read once per instance at construction; ChooseTarget and the stop distance
        /// use it, while Update's attack check reads the table again each frame.
        /// </summary>
        private float RANGE = OptionManager.GetInstance().Abilities["creep attack"].Range;
        
        /// <summary>
        /// creates a new CreepAIController and 
        /// attaches it to a unit
        /// </summary>
        public CreepAIController(UnitModel unit, ModelManager modelManager)
        {
            this.unit = unit;
            this.modelManager = modelManager;

            timeToChangeTarget = TimeSpan.FromSeconds(1);
            // Starting the elapsed time at the interval means the first Update with nonzero
            // elapsed time exceeds it and picks a target immediately.
            timeSinceLastTargetChange = timeToChangeTarget;
            SubscribeToAllEvents();
        }
        public void Update(GameTime gameTime)
        {

            timeSinceLastTargetChange += gameTime.ElapsedGameTime;

            if (timeSinceLastTargetChange > timeToChangeTarget)
            {
                ChooseTarget();
                // Reset so the next re-pick waits for more than a full interval, since the check
                // is strictly greater.
                timeSinceLastTargetChange = TimeSpan.Zero;
            }

            if (target != null)
            {
                Vector3 delta = target.Position - unit.Position;
                if ((delta).Length() < (OptionManager.GetInstance().Abilities["creep attack"].Range) && unit.CanUseAbility("Creep Attack")) 
                {
                    // Heading angle measured from +Z toward +X, the same convention TowerInFront
                    // uses with Sin for X and Cos for Z.
                    float desiredFacing = (float)Math.Atan2(target.Position.X - unit.Position.X, target.Position.Z - unit.Position.Z);
                    // Attacks only when already facing within 0.01 radians of the target;
                    // otherwise it just sets DesiredFacing, so the attack waits for a later frame
                    // after the unit has turned.
                    if (desiredFacing > (unit.Facing - 0.01f) && desiredFacing < (unit.Facing + 0.01f))
                    {
                        FireUseAbility(gameTime, "Creep Attack");
                    } else
                    {
                        unit.DesiredFacing = desiredFacing;
                    }
                }
                
            }

            if (target != null)
            {
                // Keeps closing in until within half the range; with a range of 200 the creep
                // stops moving once it is within 100 units.
                if ((target.Position - unit.Position).Length() > RANGE/2)
                {
                    Vector3 towardsTarget = Pathfinder.GetMovementPoint(unit.Position, target.Position);

                    Vector3 direction = new Vector3(towardsTarget.X - unit.Position.X, 0, towardsTarget.Z - unit.Position.Z);
                    direction.Normalize();

                    if (TowerInFront())
                    {
                        direction = Vector3.Transform(direction, rotation);
                    }

                    FireMoveUnit(gameTime, new Vector2(direction.X, direction.Z));
                }
            }
        }


        /// <summary>
        /// Checks to see if there's a Tower in the way in front of
        /// the unit
        /// </summary>
        private bool TowerInFront()
        {
            Vector3 directionVector = new Vector3();

            // Probes a point 70 units ahead along the current facing; any tower within 150 units
            // of that point counts as in front, whatever its owner.
            directionVector.X = (float)(Math.Sin(unit.Facing) * 70);
            directionVector.Z = (float)Math.Cos(unit.Facing) * 70f;
            
            Vector3 translatedDirectionVector = unit.Position + directionVector;

            foreach (Tower t in modelManager.Towers)
            {
                if (Math.Abs((t.Position - translatedDirectionVector).Length()) < 150 )
                {
                    return true; 
                }
            }

            return false;
        }


        #region events

        public event EventHandler<PoniesVsDragonsEventArgs> AllEvents;
        public event EventHandler<PoniesVsDragonsEventArgs> QuitLevel;
        public event EventHandler<PoniesVsDragonsEventArgs> PauseLevel;
        public event EventHandler<PoniesVsDragonsEventArgs> MoveUnit;
        public event EventHandler<PoniesVsDragonsEventArgs> UseAbility;
        public event EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;

        private void SubscribeToAllEvents()
        {
            // Every specific event gets FireAnyEvent as a handler, so none of them is null when
            // the Fire methods invoke it without a check, and each raise is also forwarded to
            // AllEvents.
            this.PauseLevel += FireAnyEvent;
            this.QuitLevel += FireAnyEvent;
            this.MoveUnit += FireAnyEvent;
            this.UseAbility += FireAnyEvent;
            this.ToggleUpgrades += FireAnyEvent;
        }

        private void FireQuitLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.QUIT);
            this.QuitLevel(this, e);
        }

        private void FirePauseLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.PAUSE);
            this.PauseLevel(this, e);
        }

        private void FireMoveUnit(GameTime gameTime, Vector2 delta)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.MOVE, delta);
            this.MoveUnit(this, e);
        }

        private void FireUseAbility(GameTime gameTime, string abilityName)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);
            // Only called from Update when target is non-null, so Target is always set here.
            e.Target = target;
            this.UseAbility(this, e);
        }

        private void FireOpenUpgrades(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.UPGRADES);
            this.ToggleUpgrades(this, e);
        }

        private void FireAnyEvent(object sender, PoniesVsDragonsEventArgs e)
        {
            if (this.AllEvents != null)
            {
                this.AllEvents(sender, e);
            }
        }

        private void ChooseTarget()
        {
            // Targets by priority: the nearest hero that is not the unit's owner, then the nearest
            // enemy tower, then the nearest enemy creep, each only if closer than RANGE; the first
            // match returns.
            UnitModel closestEnemyHero = modelManager.Heroes.Where(h => h != unit.Owner).OrderBy(h => (h.Position - unit.Position).Length()).FirstOrDefault();
            if (closestEnemyHero != null)
            {
                Vector3 delta = closestEnemyHero.Position - unit.Position;
                if (delta.Length() < RANGE)
                {
                    target = closestEnemyHero;
                    return;
                }
            }

            UnitModel closestEnemyTower = modelManager.Towers.Where(t => t.Owner != unit.Owner).OrderBy(t => (t.Position - unit.Position).Length()).FirstOrDefault();
            if (closestEnemyTower != null)
            {
                Vector3 delta = closestEnemyTower.Position - unit.Position;
                if (delta.Length() < RANGE)
                {
                    target = closestEnemyTower;
                    return;
                }
            }

            UnitModel closestEnemyCreep = modelManager.Creeps.Where(c => c.Owner != unit.Owner).OrderBy(c => (c.Position - unit.Position).Length()).FirstOrDefault();
            if (closestEnemyCreep != null)
            {
                if ((closestEnemyCreep.Position - unit.Position).Length() < RANGE)
                {
                    target = closestEnemyCreep;
                    return;
                }
            }

            // Fallback ignores range: the nearest city not owned by the creep's owner, or null
            // when none exists, which leaves Update with nothing to do until the next pick.
            target = modelManager.Cities.Where(c => c.Owner != unit.Owner).OrderBy(c => (c.Position - unit.Position).Length()).FirstOrDefault();
        }

        #endregion
    }




}
