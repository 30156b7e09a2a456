/*
 * Turns keyboard and mouse input into game events for one controlled unit. Each Update first turns
 * the unit to face the spot where the cursor ray meets the ground plane. It then raises move,
 * ability, pause, quit and upgrade events from key edges or held mouse buttons. The constructor
 * subscribes a relay to every specific event, so each one is also re-raised through AllEvents.
 * Unit must be set before Update runs, because Update reads it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.Entities;
using XNAGameConsole;
using PoniesVsDragons.CollisionDetection;

namespace PoniesVsDragons {

    class KeyboardController : IInputHandler{

        private KeyboardState lastKeyboardState;

        private UnitModel unit;
        private GameConsole console;
        private Cursor cursor;
        private Camera camera;

        private Plane plane;

        public KeyboardController(GameConsole console, Cursor cursor, Camera camera) {

            // After this subscription each specific event has at least one handler, so the Fire
            // methods that invoke an event without a null check still have a handler to call.
            this.SubscribeToAllEvents();
            this.console = console;
            this.cursor = cursor;
            this.camera = camera;
            // A normal pointing up with distance zero gives the ground plane at Y = 0.
            this.plane = new Plane(Vector3.Up, 0);
        }
        #region Public Properties

        public UnitModel Unit {
            set {
                this.unit = value;
            }
            get {
                return this.unit;
            }
        }
        #endregion

        #region Public Methods

        public void Update(GameTime gameTime) {
            KeyboardState keyboardState = Keyboard.GetState();

            // While the console is open no input is acted on. The last state is still recorded at
            // the end, so a key held when the console closes does not count as a new press.
            if (!console.Opened)
            {
                // Fires only on the frame the key goes from up to down; holding it does not
                // repeat.
                if (keyboardState.IsKeyDown(Keys.P) && this.lastKeyboardState.IsKeyUp(Keys.P))
                {
                    this.FirePauseLevel(gameTime);
                }

                if (keyboardState.IsKeyDown(Keys.Escape) && this.lastKeyboardState.IsKeyUp(Keys.Escape))
                {
                    this.FireQuitLevel(gameTime);
                }

                MouseState current = Mouse.GetState();

                Ray ray = cursor.CalculateCursorRay(camera.Projection, camera.View);
                float? distance;
                // Distance is null when the ray misses the plane. It then becomes 0, which places
                // the target point at the ray's origin.
                ray.Intersects(ref plane, out distance);
                if (distance == null)
                {
                    distance = 0.0f;
                }
                // The point is only 85% of the way to the ground hit. For example, a hit distance
                // of 100 gives a point 85 units along the ray.
                Vector3 pos = ray.Position + (ray.Direction * distance.Value * 0.85f);

                // Ground-plane direction from the unit to the cursor point, with world Z stored in
                // the vector's Y.
                Vector2 delta = new Vector2( pos.X - unit.Position.X, pos.Z - unit.Position.Z);
                // A zero vector cannot be normalized, so it stays zero. Atan2 of (0, 0) is 0.
                if (delta != Vector2.Zero)
                {
                    delta.Normalize();
                }

                float angleRads = (float)System.Math.Atan2(delta.Y, delta.X);
                // The target facing is π/2 minus the angle, and the argument is that target minus
                // the current Facing. For example, delta (1, 0) gives an angle of 0 and a target
                // of π/2.
                this.unit.RotateByRadians(-angleRads - unit.Facing + MathHelper.PiOver2);
                // The button is checked as held, not as an edge, so a move event is sent on every
                // frame it stays down.
                if (current.RightButton == ButtonState.Pressed)
                {
                    this.FireMoveUnit(gameTime, delta);
                }

                if (keyboardState.IsKeyDown(Keys.U) && this.lastKeyboardState.IsKeyUp(Keys.U))
                {
                    FireToggleUpgrades(gameTime);
                }

                // Holding the left button sends an attack request every frame. Keys.Space serves
                // only as the code that FireUseAbility maps to the attack.
                if (current.LeftButton == ButtonState.Pressed)
                {
                    this.FireUseAbility(gameTime, Keys.Space);
                }

                if (keyboardState.IsKeyDown(Keys.D1) && this.lastKeyboardState.IsKeyUp(Keys.D1))
                {
                    this.FireUseAbility(gameTime, Keys.D1);
                }

                if (keyboardState.IsKeyDown(Keys.D2) && this.lastKeyboardState.IsKeyUp(Keys.D2))
                {
                    this.FireUseAbility(gameTime, Keys.D2);
                }

                if (keyboardState.IsKeyDown(Keys.D3) && this.lastKeyboardState.IsKeyUp(Keys.D3))
                {
                    this.FireUseAbility(gameTime, Keys.D3);
                }

                if (keyboardState.IsKeyDown(Keys.D4) && this.lastKeyboardState.IsKeyUp(Keys.D4))
                {
                    this.FireUseAbility(gameTime, Keys.D4);
                }

                // These two are requested every frame the unit reports them usable, with no input
                // involved.
                if (unit.CanUseAbility("Antimorale"))
                {
                    FireUseAbility(gameTime, "Antimorale");
                }

                if (unit.CanUseAbility("Morale"))
                {
                    FireUseAbility(gameTime, "Morale");
                }
            }
            this.lastKeyboardState = keyboardState;

        }

        public event System.EventHandler<PoniesVsDragonsEventArgs> AllEvents;
        public event System.EventHandler<PoniesVsDragonsEventArgs> QuitLevel;
        public event System.EventHandler<PoniesVsDragonsEventArgs> PauseLevel;
        public event System.EventHandler<PoniesVsDragonsEventArgs> MoveUnit;
        public event System.EventHandler<PoniesVsDragonsEventArgs> UseAbility;
        public event System.EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;
        #endregion
        #region Private Methods
        private void SubscribeToAllEvents() { //subscribe to all local events
            this.PauseLevel += new System.EventHandler<PoniesVsDragonsEventArgs>(this.FireAnyEvent);
            this.QuitLevel += new System.EventHandler<PoniesVsDragonsEventArgs>(this.FireAnyEvent);
            this.MoveUnit += new System.EventHandler<PoniesVsDragonsEventArgs>(this.FireAnyEvent);
            this.UseAbility += new System.EventHandler<PoniesVsDragonsEventArgs>(this.FireAnyEvent);
            this.ToggleUpgrades += new System.EventHandler<PoniesVsDragonsEventArgs>(this.FireAnyEvent);
        }
        private void FireQuitLevel(GameTime gameTime) {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.QUIT);
            this.QuitLevel(this, e);
        }
        private void FirePauseLevel(GameTime gameTime) {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.PAUSE);
            this.PauseLevel(this, e);
        }
        private void FireMoveUnit(GameTime gameTime, Vector2 delta) { //delta is vector for movement
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, 
                PoniesVsDragonsEventArgs.EventType.MOVE, delta);
            this.MoveUnit(this, e);
        }
        /// <summary>
        /// Maps a key code to an ability name. D2 and D3 each choose the first usable of two
        /// abilities and send nothing if neither is usable.
        /// </summary>
        private void FireUseAbility(GameTime gameTime, Keys key) {
            string abilityName = "";
            // A key outside these cases would send an empty name. Update passes only the five
            // listed keys.
            switch (key)
            {
                case Keys.Space:
                    abilityName = "Hero Attack";
                    break;
                case Keys.D1:
                    abilityName = "Build Tower";
                    break;
                case Keys.D2:
                    if (unit.CanUseAbility("Rainbow Laser"))
                    {
                        abilityName = "Rainbow Laser";
                    }
                    else if (unit.CanUseAbility("Firebreath"))
                    {
                        abilityName = "Firebreath";
                    }
                    else
                    {
                        return;
                    }
                    
                    break;
                case Keys.D3:
                    if (unit.CanUseAbility("Group Heal"))
                    {
                        abilityName = "Group Heal";
                    }
                    else if (unit.CanUseAbility("Roar"))
                    {
                        abilityName = "Roar";
                    }
                    else
                    {
                        return;
                    }
                    
                    break;
                case Keys.D4:
                    abilityName = "Dash";
                    break;
            }
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);
            if (UseAbility != null)
            {
                this.UseAbility(this, e);
            }
            

        }

        private void FireUseAbility(GameTime gameTime, string abilityName) {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime,
                PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);
            if (UseAbility != null)
            {
                this.UseAbility(this, e);
            }

        }

        private void FireToggleUpgrades(GameTime gameTime) {
            PoniesVsDragonsEventArgs e = new PoniesVsDragonsEventArgs(gameTime, 
                PoniesVsDragonsEventArgs.EventType.UPGRADES);
            this.ToggleUpgrades(this, e);
        }

        /// <summary>
        /// Re-raises any specific event through AllEvents, keeping the original sender and
        /// arguments.
        /// </summary>
        private void FireAnyEvent(object sender, PoniesVsDragonsEventArgs e) {
            if (AllEvents != null)
            {
                this.AllEvents(sender, e);
            }
        }
        #endregion
    }
}
