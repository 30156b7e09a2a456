/*
 * Drives a computer-controlled tower by emitting the same input events a player's handler would,
 * instead of acting on the unit directly. Update picks a target at most about once a second, then
 * raises a UseAbility event for each of two named abilities the unit can currently use, carrying
 * the chosen target. Every specific event is also forwarded to AllEvents, so one subscriber can
 * receive everything this controller raises. Targeting prefers the nearest opposing hero within
 * range, then the nearest opposing creep within range, and otherwise clears the target.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.InputHandling
{
    class TowerAIController : IInputHandler
    {
        private UnitModel unit;
        private UnitModel target;
        private ModelManager modelManager;
        private TimeSpan timeSinceLastTargetChange;
        private TimeSpan timeToChangeTarget;

        /// <summary>
        /// Read once when the controller is built, so later option changes do not alter this
        /// tower's range.
        /// </summary>
        private float RANGE = OptionManager.GetInstance().Abilities["tower attack"].Range;

        public TowerAIController(UnitModel unit, ModelManager modelManager)
        {
            this.unit = unit;
            this.modelManager = modelManager;
            this.timeToChangeTarget = TimeSpan.FromSeconds(1);
            // Starting the timer at the threshold means the first Update with any elapsed time
            // picks a target at once instead of waiting a full second.
            this.timeSinceLastTargetChange = timeToChangeTarget;
            SubscribeToAllEvents();
        }

        public void Update(GameTime gameTime)
        {
            // Every so often, choose a new target that is closest so we don't have to calculate for a new target every frame
            timeSinceLastTargetChange += gameTime.ElapsedGameTime;

            if (timeSinceLastTargetChange > timeToChangeTarget)
            {
                ChooseTarget();
                timeSinceLastTargetChange = TimeSpan.Zero;
            }

            // Between choices the old target is kept even if it has moved out of range.
            if (target != null && unit.CanUseAbility("Tower Attack"))
            {
                FireUseAbility(gameTime, "Tower Attack");
            }
            if (target != null && unit.CanUseAbility("Rocket"))
            {
                FireUseAbility(gameTime, "Rocket");
            }
        }

        #region InputHandler Events (REQUIRED TO COMPILE!)
        /// <summary>
        /// Each event gets at least this handler, so the Fire methods can invoke their events
        /// without a null check and not throw.
        /// </summary>
        void SubscribeToAllEvents()
        {
            PauseLevel += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            QuitLevel += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            MoveUnit += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            UseAbility += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            ToggleUpgrades += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);

        }


        public event EventHandler<PoniesVsDragonsEventArgs> AllEvents;

        public event EventHandler<PoniesVsDragonsEventArgs> QuitLevel;
        private void FireQuitLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs args =
            new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.QUIT);
            QuitLevel(this, args);
        }


        public event EventHandler<PoniesVsDragonsEventArgs> PauseLevel;
        private void FirePauseLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs args =
            new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.PAUSE);
            PauseLevel(this, args);
        }


        public event EventHandler<PoniesVsDragonsEventArgs> MoveUnit;
        private void FireMoveUnit(GameTime gameTime, Vector2 delta)
        {
            PoniesVsDragonsEventArgs args =
            new PoniesVsDragonsEventArgs(gameTime,      
                PoniesVsDragonsEventArgs.EventType.MOVE,
                delta);
            MoveUnit(this, args);
        }

        public event EventHandler<PoniesVsDragonsEventArgs> UseAbility;
        private void FireUseAbility(GameTime gameTime, string abilityName)
        {
            PoniesVsDragonsEventArgs args =
            new PoniesVsDragonsEventArgs(gameTime,      
                PoniesVsDragonsEventArgs.EventType.ABILITY,
                abilityName);
            // Only reached while target is non-null, because Update checks it before firing.
            args.Target = target;
            UseAbility(this, args);
        }

        public event EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;
        private void FireOpenUpgrades(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(
                gameTime, PoniesVsDragonsEventArgs.EventType.UPGRADES);

            ToggleUpgrades(this, args);
        }



        /// <summary>
        /// Unlike the specific events, AllEvents may have no subscribers, so it is checked before
        /// being invoked.
        /// </summary>
        private void FireAnyEvent(Object sender, PoniesVsDragonsEventArgs e)
        {
            if (AllEvents != null)
            {
                AllEvents(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Only the single nearest hero is range-tested; if it is out of range the creeps are
        /// tried. Example: range 10, nearest hero at 12, nearest enemy creep at 5, so the creep
        /// becomes the target.
        /// </summary>
        private void ChooseTarget()
        {
            UnitModel hero = modelManager.Heroes
                .Where(h => h != unit.Owner)
                .OrderBy(h => (h.Position - unit.Position).Length())
                .FirstOrDefault();

            if (hero != null)
            {
                Vector3 Dist = hero.Position - unit.Position;
                if (Dist.Length() < RANGE)
                {
                    target = hero;
                    return;
                }
            }

            UnitModel enemy = modelManager.Creeps
                .Where(c => c.Owner != unit.Owner)
                .OrderBy(c => (c.Position - unit.Position).Length())
                .FirstOrDefault();

            if (enemy != null)
            {
                if ((enemy.Position - unit.Position).Length() < RANGE)
                {
                    target = enemy;
                    return;
                }
            }

            // Nothing in range, so the tower stops firing until a later choice finds something.
            target = null;
        }
    }
}
