/*
 * Owns every object in one match and drives it frame by frame. LoadContent builds the plane,
 * terrain, heroes, scenery, walls, cities and towers in that order. HookupControllers must then
 * bind the human controller and the hero AI to the heroes that LoadContent created. Each Update
 * moves the heroes, settles their death and respawn, and pushes units out of whatever they
 * overlap. It then runs every controller, advances projectiles and pickups, and finally removes
 * spent projectiles and destroyed units, raising GameOver when a main city falls. AI controllers
 * and the pickup manager receive this instance, and its public lists and Add methods are how new
 * units and projectiles enter the match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Threading.Tasks;
using PoniesVsDragons.InputHandling;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons
{
    class ModelManager
    {
        #region Member Variables

        /// <summary>
        /// Shared audio singleton; Update moves its listener to the player hero every frame.
        /// </summary>
        public AudioManager audioManager = AudioManager.GetInstance();
        /// <summary>
        /// The two heroes live for the whole match. Death and respawn only change whether they are
        /// in heroes, so these references stay valid throughout.
        /// </summary>
        private Hero playerHero;
        private Hero enemyHero;
        /// <summary>
        /// Holds only heroes that are currently alive. HandleHero removes a hero on death and adds
        /// it back on respawn, so drawing and hero-to-hero pushing skip dead heroes.
        /// </summary>
        private List<Hero> heroes;
        private List<Creep> creeps;
        private List<City> cities;
        private List<Tower> towers;
        private List<BasicModel> walls;
        /// <summary>
        /// Trees: heroes are pushed out of them, projectiles expire on them, and towers and new
        /// plants may not overlap them. clutterNoncollidable is only drawn.
        /// </summary>
        private List<BasicModel> clutterCollidable;
        private List<BasicModel> clutterNoncollidable;
        /// <summary>
        /// KillDeadProjectiles replaces this with a new filtered list every frame, so a reference
        /// taken from Projectiles earlier goes stale; AddProjectile always targets the current
        /// list.
        /// </summary>
        private List<Projectile> projectiles;
        /// <summary>
        /// Every input handler that Update ticks each frame: the two hero controllers plus one AI
        /// controller per city, tower and creep, each removed again when its unit dies.
        /// </summary>
        private List<IInputHandler> controllers;
        private Camera camera;
        private GamePlane gamePlane;
        private BasicModel terrain;
        private GraphicsDevice graphics;
        private OptionManager options;
        private ParticleManager particleManager;
        private PickupManager pickupManager;
        private Faction playerFaction;
        #endregion

        #region Controller Hookup

        public Game1 Game { get; set; }
        //The player input handlers (mouse&keyboard and/or gamepads)
        private IInputHandler player1;

        //Computer AI
        private IInputHandler player2;

        /// <summary>
        /// Must run after LoadContent, since it subscribes methods of the heroes LoadContent
        /// creates. The human handler drives the player hero, and a new HeroAIController, given
        /// this manager, drives the enemy. Both are kept in player1 and player2 so HandleHero can
        /// unhook and rehook UseAbility across death and respawn.
        /// </summary>
        public void HookupControllers(IInputHandler humanController)
        {
            //Set up the player controller
            player1 = humanController;
            player1.MoveUnit += playerHero.Move;
            player1.UseAbility += playerHero.UseAbility;
            // Only these two concrete handler types are told which unit they steer; any other
            // IInputHandler acts only through its events.
            if (player1 is KeyboardController)
            {
                (player1 as KeyboardController).Unit = PlayerHero;
            }
            else if (player1 is GamePadController)
            {
                (player1 as GamePadController).Unit = PlayerHero;
            }
            playerHero.Controller = player1;
            controllers.Add(player1);

            //Set up the computer controller
            player2 = new HeroAIController(enemyHero, this);
            player2.MoveUnit += enemyHero.Move;
            player2.UseAbility += enemyHero.UseAbility;
            enemyHero.Controller = player2;
            controllers.Add(player2);
        }

        #endregion

        #region Initialization
        /// <summary>
        /// Creates only the empty collections and the game plane; the heroes, the heroes list and
        /// the options field stay unset until LoadContent.
        /// </summary>
        public ModelManager(Camera camera, GraphicsDevice graphics)
        {
            this.camera = camera;
            // Read straight from the singleton because the options field is not assigned until
            // LoadContent.
            playerFaction = OptionManager.GetInstance().PlayerFaction;
            gamePlane = new GamePlane(graphics);
            gamePlane.Initialize(playerFaction == Faction.DRAGON);

            this.graphics = graphics;
            creeps = new List<Creep>();
            cities = new List<City>();
            towers = new List<Tower>();
            walls = new List<BasicModel>();
            clutterCollidable = new List<BasicModel>();
            clutterNoncollidable = new List<BasicModel>();
            projectiles = new List<Projectile>();
            controllers = new List<IInputHandler>();
            pickupManager = new PickupManager(this);
        }

        /// <summary>
        /// Order matters. Heroes come first because clutter picks tree models by hero side, and
        /// cities and towers take the heroes as owners. Towers come last because AddTower rejects
        /// any tower overlapping towers, trees or cities already placed.
        /// </summary>
        public void LoadContent()
        {
            options = OptionManager.GetInstance();
            gamePlane.LoadContent();
            terrain = new BasicModel(AssetManager.GetModel("terrain"), this, Vector3.Zero)
                        {
                            Scale = 62.8f
                        };
            InitializeAndLoadHeroes();
            InitializeAndLoadClutter();
            InitializeAndLoadWalls();
            InitializeAndLoadCities();
            InitializeAndLoadTowers();
        }

        private void InitializeAndLoadHeroes()
        {
            HeroOptions opts = options.Heroes;
            // Asset names come from the faction, e.g. Faction.PONY gives "pony_hero". Upgrades
            // already bought for this faction and unit type are applied at spawn.
            playerHero = new Hero(AssetManager.GetModel(playerFaction.ToString().ToLower() + "_hero"), this, new Vector3(
                                      opts.PlayerHeroLocation.X, 0, opts.PlayerHeroLocation.Y),
                       opts.InitialHealth, 10, opts.DeathCooldown, playerFaction);
            playerHero.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(playerHero.Faction, playerHero.GetType()));
            // The two starting facings, -PiOver4 and 3*PiOver4, differ by exactly Pi, so the
            // heroes start facing opposite ways; HandleHero restores the same values on respawn.
            playerHero.Facing = -MathHelper.PiOver4;
            Faction enemyFaction;
            // The enemy takes the other faction. Any other player faction leaves it NONE, which
            // yields the asset name "none_hero".
            switch(playerFaction)
            {
                case Faction.PONY:
                    enemyFaction = Faction.DRAGON;
                    break;
                case Faction.DRAGON:
                    enemyFaction = Faction.PONY;
                    break;
                default:
                    enemyFaction = Faction.NONE;
                    break;
            }
            enemyHero = new Hero(AssetManager.GetModel(enemyFaction.ToString().ToLower() + "_hero"), this, new Vector3(
                           opts.EnemyHeroLocation.X, 0, opts.EnemyHeroLocation.Y),
                           opts.InitialHealth, 10, opts.DeathCooldown, enemyFaction);
            enemyHero.Facing = 3*MathHelper.PiOver4;
            enemyHero.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(enemyHero.Faction, enemyHero.GetType()));
            heroes = new List<Hero>();
            heroes.Add(playerHero);
            heroes.Add(enemyHero);
        }

        /// <summary>
        /// Scatters scenery by rejection sampling. Each try picks a uniform point in the map
        /// rectangle and is dropped, not retried, if it lies outside both corner circles or
        /// overlaps an existing tree. NumberOfTrees and NumberOfPlants are therefore counts of
        /// attempts, and fewer objects may be placed.
        /// </summary>
        private void InitializeAndLoadClutter()
        {
            Random random = new Random();
            int treeAttempts = 0;
            while (treeAttempts < options.Scene.NumberOfTrees)
            {
                // NextDouble is in [0, 1), so with MapWidth 8000 and MapHalfWidth 4000, X spans
                // -4000 up to just under 4000; Z is drawn the same way from the height values.
                Vector3 loc = new Vector3((float)(options.Scene.MapWidth * random.NextDouble() - options.Scene.MapHalfWidth), 0, (float)(options.Scene.MapHeight * random.NextDouble() - options.Scene.MapHalfHeight));
                BasicModel tree = new BasicModel(AssetManager.GetModel("dragon_tree"), this, loc);
                if (Vector3.Distance(tree.Position, options.Scene.MapTopLeftCorner) < options.Scene.ClutterRadius ||
                    Vector3.Distance(tree.Position, options.Scene.MapBottomRightCorner) < options.Scene.ClutterRadius)  //Only add it if it is in general map bounds. This is to speed up the collision detection.
                {
                    if (!(CollisionDetection.CollisionDetector.IsColliding(tree, clutterCollidable.ToList<IEntity>())))    //Only works well for small number of objects
                    {
                        // A tree takes the model of the faction whose side of the corner-to-corner
                        // diagonal it stands on, replacing the placeholder model used for the
                        // overlap test.
                        if(IsOnHeroSide(playerHero,tree.Position))
                        {
                            tree.Model = AssetManager.GetModel(playerHero.Faction.ToString().ToLower() + "_tree");
                        }
                        else
                        {
                            tree.Model = AssetManager.GetModel(enemyHero.Faction.ToString().ToLower() + "_tree");
                        }
                        clutterCollidable.Add(tree);
                    }
                }
                treeAttempts++;
            }

            int plantAttempts =0;
            while (plantAttempts < options.Scene.NumberOfPlants)
            {
                Vector3 loc = new Vector3((float)(options.Scene.MapWidth*random.NextDouble() - options.Scene.MapHalfWidth), 0, (float)(options.Scene.MapHeight*random.NextDouble() - options.Scene.MapHalfHeight));
                BasicModel plant = new BasicModel(AssetManager.GetModel("plant"), this, loc);
                // Plants get a random rotation in [0, 2π).
                plant.Facing = ((float)random.NextDouble() * MathHelper.TwoPi);
                if (Vector3.Distance(plant.Position, options.Scene.MapTopLeftCorner) < options.Scene.ClutterRadius ||
                    Vector3.Distance(plant.Position, options.Scene.MapBottomRightCorner) < options.Scene.ClutterRadius)
                {
                    if (!(CollisionDetection.CollisionDetector.IsColliding(plant, clutterCollidable.ToList<IEntity>()))) //Only works well for small number of objects, which is acceptable             
                    {
                        // Plants are tested only against trees, so they may overlap each other,
                        // and they are never collision-tested afterwards.
                        clutterNoncollidable.Add(plant);
                    }
                }
                plantAttempts++;
            }
        }

        /// <summary>
        /// Builds four straight runs of 17 segments spaced 100 units apart, so each run spans 1600
        /// units, with every segment stacked twice at heights 0 and 100. Each run starts cornerGap
        /// (2500) in from a map edge. Runs along Z use facing 0 or Pi, and runs along X use
        /// PiOver2.
        /// </summary>
        private void InitializeAndLoadWalls()
        {
            Vector3 loc;
            BasicModel wall;
            float cornerGap = 2500f;
            for (int i = 0; i < 17; i++)
            {
                // For MapHalfHeight 4000, the first run sits at X = 1500 with Z stepping -4000,
                // -3900, up to -2400.
                loc = new Vector3(options.Scene.MapHalfHeight - cornerGap, 0, -options.Scene.MapHalfHeight + i * 100);
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                walls.Add(wall);
                loc = new Vector3(options.Scene.MapHalfHeight - cornerGap, 100, -options.Scene.MapHalfHeight + i * 100);
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                walls.Add(wall);
                loc = new Vector3(options.Scene.MapHalfHeight - i * 100, 0, -(options.Scene.MapHalfHeight - cornerGap));
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                wall.Facing = MathHelper.PiOver2;
                walls.Add(wall);
                loc = new Vector3(options.Scene.MapHalfHeight - i * 100, 100, -(options.Scene.MapHalfHeight - cornerGap));
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                wall.Facing = MathHelper.PiOver2;
                walls.Add(wall);
                loc = new Vector3(-(options.Scene.MapHalfWidth - cornerGap), 0, options.Scene.MapHalfWidth - i * 100);
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                wall.Facing = MathHelper.Pi;
                walls.Add(wall);
                loc = new Vector3(-(options.Scene.MapHalfWidth - cornerGap), 100, options.Scene.MapHalfWidth - i * 100);
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                wall.Facing = MathHelper.Pi;
                walls.Add(wall);
                loc = new Vector3(-options.Scene.MapHalfWidth + i * 100, 0, options.Scene.MapHalfWidth - cornerGap);
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                wall.Facing = MathHelper.PiOver2;
                walls.Add(wall);
                loc = new Vector3(-options.Scene.MapHalfWidth + i * 100, 100, options.Scene.MapHalfWidth - cornerGap);
                wall = new BasicModel(AssetManager.GetModel("wall"), this, loc);
                wall.Facing = MathHelper.PiOver2;
                walls.Add(wall);
            }
        }

        /// <summary>
        /// Each faction gets its ancillary cities from the configured list, then one main city. The
        /// IsMain flag is what KillDeadUnits uses to end the match, and AddCity attaches an AI
        /// controller to each.
        /// </summary>
        private void InitializeAndLoadCities()
        {
            CityOptions opts = options.Cities;
            //Player hero cities
            foreach (Vector2 ancillaryCityLocation in opts.PlayerAncillaryList)
            {
                AddCity(new City(AssetManager.GetModel(playerHero.Faction.ToString().ToLower() + "_ancillary_city"), this, new Vector3(
                             ancillaryCityLocation.X, 0, ancillaryCityLocation.Y), opts.AncillaryCityHealth,
                         PlayerHero, false));
            }
            AddCity(new City(AssetManager.GetModel(playerHero.Faction.ToString().ToLower() + "_main_city"), this, new Vector3(
                         opts.PlayerMainLocation.X, 0, opts.PlayerMainLocation.Y), opts.MainCityHealth, PlayerHero,
                     true));
            //Enemy hero cities
            foreach (Vector2 ancillaryCityLocation in opts.EnemyAncillaryList)
            {
                AddCity(new City(AssetManager.GetModel(enemyHero.Faction.ToString().ToLower() + "_ancillary_city"), this, new Vector3(
                             ancillaryCityLocation.X,
                             0, ancillaryCityLocation.Y), opts.AncillaryCityHealth, enemyHero, false));
            }
            AddCity(new City(AssetManager.GetModel(enemyHero.Faction.ToString().ToLower() + "_main_city"), this, new Vector3(
                         opts.EnemyMainLocation.X, 0, opts.EnemyMainLocation.Y), opts.MainCityHealth, enemyHero, true));
        }

        /// <summary>
        /// AddTower's return value is ignored here, so a configured tower that lies outside the
        /// bounds or overlaps a tower, tree or city is silently left out.
        /// </summary>
        private void InitializeAndLoadTowers()
        {
            TowerOptions opts = options.Towers;
            //Player hero towers
            foreach (Vector2 loc in opts.PlayerTowerList)
            {
                AddTower(new Tower(AssetManager.GetModel(playerHero.Faction.ToString().ToLower() + "_tower"), this, new Vector3(
                                      loc.X, 0, loc.Y), opts.TowerHealth, playerHero));
            }
            //Enemy hero towers
            foreach (Vector2 loc in opts.EnemyTowerList)
            {
                AddTower(new Tower(AssetManager.GetModel(enemyHero.Faction.ToString().ToLower() + "_tower"), this, new Vector3(
                                      loc.X, 0, loc.Y), opts.TowerHealth, enemyHero));
            }
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Heroes update first, and HandleHero then settles death or respawn, so the collision pass
        /// below iterates only living heroes. Removal of dead projectiles and units waits until the
        /// end, so every step in between sees the same set of objects.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            //Update the hero
            playerHero.Update(gameTime);
            enemyHero.Update(gameTime);
            
            HandleHero(playerHero, gameTime);
            HandleHero(enemyHero, gameTime);
            
            // Keeps positional audio centred on the player hero.
            audioManager.SetListenerLocation(playerHero.Position);

            //For determining collisions
            foreach (Hero h in heroes)
            {
                // Each living hero is pushed out of cities, towers, trees, walls and the other
                // hero. Each list is copied to an IEntity list for the call.
                CollisionDetection.CollisionDetector.PushFromColliders(h, cities.ToList<IEntity>());
                CollisionDetection.CollisionDetector.PushFromColliders(h, towers.ToList<IEntity>());
                CollisionDetection.CollisionDetector.PushFromColliders(h, clutterCollidable.ToList<IEntity>());
                CollisionDetection.CollisionDetector.PushFromColliders(h, walls.ToList<IEntity>());
                // The filter leaves this hero out so it is not pushed from its own bounds; with
                // both heroes alive it yields just the other one.
                CollisionDetection.CollisionDetector.PushFromColliders(h, heroes.Where(x => x != h).ToList<IEntity>());

                // Pickups are collected only by living heroes, since this runs inside the loop
                // over heroes.
                CheckForPickupCollision(h, gameTime);
            }

            foreach (City c in cities)
            {
                c.Update(gameTime);
            }
            foreach (Tower t in towers)
            {
                t.Update(gameTime);
            }
            // All units have updated by this point, so the creep push below works on this frame's
            // positions.
            foreach (Creep c in creeps)
            {
                c.Update(gameTime);
            }

            // Creeps are pushed one after another, so none moves while another reads its position,
            // out of the other creeps, towers, cities, living heroes and walls.
            creeps.ForEach((creep) =>
                {
                    CollisionDetection.CollisionDetector.PushFromColliders(creep, creeps.Where(c => c != creep));
                    CollisionDetection.CollisionDetector.PushFromColliders(creep, towers);
                    CollisionDetection.CollisionDetector.PushFromColliders(creep, cities);
                    CollisionDetection.CollisionDetector.PushFromColliders(creep, heroes);
                    CollisionDetection.CollisionDetector.PushFromColliders(creep, walls);
                });

            // Iterates a snapshot. If a controller's update adds a unit through AddCreep or
            // AddTower, that appends to controllers, and a foreach over the live list would then
            // throw InvalidOperationException.
            List<IInputHandler> controllersCopy = controllers.ToList();
            foreach (IInputHandler contr in controllersCopy)
            {
                contr.Update(gameTime);
            }

            // Each projectile moves and resolves its hit on a worker thread. A hit only calls
            // OnCollision and sets Expired; removal waits for KillDeadProjectiles.
            Parallel.ForEach(projectiles, (p) =>
                {
                    p.Update(gameTime);
                    CheckForProjectileCollisions(p);
                });

            pickupManager.Update(gameTime);
            
            // Removal comes last, after all collisions and AI for the frame have run.
            KillDeadProjectiles(gameTime);
            KillDeadUnits(gameTime);

        }
        
        /// <summary>
        /// Draws the background plane, then the terrain, pickups, heroes, scenery, walls,
        /// structures, creeps and projectiles, in that order.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            gamePlane.Draw(camera);

            #region draw terrain
            //set up the graphics device to draw the terrain in a seamless manner
            graphics.BlendState = BlendState.Opaque;
            graphics.DepthStencilState = DepthStencilState.Default;
            graphics.SamplerStates[0] = SamplerState.LinearWrap;
            terrain.Draw(camera);
            #endregion

            pickupManager.Draw(gameTime, camera);

            #region draw units
            // Only living heroes are in this list, so a dead hero is not drawn until it respawns.
            foreach (Hero h in heroes)
            {
                h.Draw(camera);
            }

            foreach (BasicModel b in clutterCollidable)
            {
                b.Draw(camera);
            }
            foreach (BasicModel b in clutterNoncollidable)
            {
                b.Draw(camera);
            }
            foreach (BasicModel wall in walls)
            {
                wall.Draw(camera);
            }
            #endregion

            #region draw structures
            foreach (City c in cities)
            {
                c.Draw(camera);
            }

            foreach (Tower t in towers)
            {
                t.Draw(camera);
            }
            #endregion

            #region draw creeps and projectiles
            foreach (Creep c in creeps)
            {
                c.Draw(camera);
            }

            foreach (Projectile p in projectiles)
            {
                p.Draw(camera);
            }
            #endregion
        }
        #endregion

        #region Properties
        public Hero PlayerHero
        {
            get { return playerHero; }
        }

        public Hero EnemyHero
        {
            get { return enemyHero; }
        }

        /// <summary>
        /// Returns the live list itself, so callers see HandleHero's removals and additions.
        /// </summary>
        public List<Hero> Heroes
        {
            get { return heroes; }
        }

        public List<Creep> Creeps
        {
            get { return creeps; }
        }

        public List<City> Cities
        {
            get { return cities; }
        }

        public List<Tower> Towers
        {
            get { return towers; }
        }

        public List<Projectile> Projectiles
        {
            get { return projectiles; }
        }

        public GraphicsDevice Graphics
        {
            get { return graphics; }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// True only when the model overlaps nothing among trees, cities, walls, creeps, pickups
        /// and living heroes. The &amp;&amp; chain stops at the first overlap found.
        /// </summary>
        public bool DoesNotCollide(BasicModel model)
        {
            return !CollisionDetection.CollisionDetector.IsColliding(model, clutterCollidable.ToList<IEntity>())
                && !CollisionDetection.CollisionDetector.IsColliding(model, cities.ToList<IEntity>())
                && !CollisionDetection.CollisionDetector.IsColliding(model, walls.ToList<IEntity>())
                && !CollisionDetection.CollisionDetector.IsColliding(model, creeps.ToList<IEntity>())
                && !CollisionDetection.CollisionDetector.IsColliding(model, pickupManager.Pickups.ToList<IEntity>())
                && !CollisionDetection.CollisionDetector.IsColliding(model, heroes.ToList<IEntity>());
        }

        /// <summary>
        /// The same test clutter placement uses: true when the position lies within ClutterRadius
        /// of the top-left or bottom-right map corner.
        /// </summary>
        public bool IsOutOfLane(BasicModel model)
        {
            return (Vector3.Distance(model.Position, options.Scene.MapTopLeftCorner) < options.Scene.ClutterRadius) ||
                (Vector3.Distance(model.Position, options.Scene.MapBottomRightCorner) < options.Scene.ClutterRadius);
        }

        /// <summary>
        /// Sign of a 2D cross product over X and Z between the corner-to-corner diagonal and the
        /// point; positive means the player's side. With the top-left corner at the origin and the
        /// bottom-right at (10, 0, -10), (3, 0, 1) gives 10*1 + 10*3 = 40 and is the player's side,
        /// while (-3, 0, -1) gives -40.
        /// </summary>
        public bool IsPlayerHeroSide(Vector3 modelPos)
        {
            return (options.Scene.MapBottomRightCorner.X - options.Scene.MapTopLeftCorner.X) * 
                   (modelPos.Z - options.Scene.MapTopLeftCorner.Z) -
                   (options.Scene.MapBottomRightCorner.Z - options.Scene.MapTopLeftCorner.Z) * (modelPos.X - options.Scene.MapTopLeftCorner.X) > 0;
        }

        /// <summary>
        /// Any hero other than playerHero gets the opposite side, so a point exactly on the
        /// diagonal (value 0) belongs to the enemy hero.
        /// </summary>
        public bool IsOnHeroSide(Hero h, Vector3 modelPos)
        {
            if (h == playerHero)
            {
                return IsPlayerHeroSide(modelPos);
            }
            else
            {
                return !IsPlayerHeroSide(modelPos);
            }
        }

        public void AddProjectile(Projectile projectile)
        {
            projectiles.Add(projectile);
        }

        /// <summary>
        /// Always returns true, because cities are not checked for bounds or overlap. Each gets a
        /// CityAIController wired only to UseAbility, not MoveUnit, plus an OvertimeHealthModifier,
        /// and its controller joins controllers so Update ticks it.
        /// </summary>
        public bool AddCity(City city)
        {
            IInputHandler cityController = new CityAIController(city, this);
            city.Controller = cityController;
            controllers.Add(cityController);
            cityController.UseAbility += city.UseAbility;
            city.AddModifier(new OvertimeHealthModifier(city, TimeSpan.Zero, 10f, true));
            cities.Add(city);
            return true;
        }

        /// <summary>
        /// Returns false for a tower outside IsInsideBounds or overlapping an existing tower, tree
        /// or city. Only accepted towers get upgrades, a controller and StartEffect. Stun and Speed
        /// modifiers are filtered out of tower upgrades, matching AddUpgradeToExistingUnits.
        /// </summary>
        public bool AddTower(Tower tower)
        {
            if (!IsInsideBounds(tower.Position))
            {
                return false;
            }
            if ((CollisionDetection.CollisionDetector.SlowIsColliding(tower, towers.ToList<IEntity>())) || (CollisionDetection.CollisionDetector.SlowIsColliding(tower, clutterCollidable.ToList<IEntity>())) ||
                (CollisionDetection.CollisionDetector.SlowIsColliding(tower, cities.ToList<IEntity>())))
            {
                return false;
            }
            tower.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(tower.Owner.Faction, tower.GetType()).Where(m => m.Type != "Stun" && m.Type != "Speed").ToList());
            IInputHandler towerController = new TowerAIController(tower, this);
            tower.Controller = towerController;
            controllers.Add(towerController);
            towerController.UseAbility += tower.UseAbility;

            towers.Add(tower);
            tower.StartEffect();
            return true;
        }

        /// <summary>
        /// Always accepts the creep. Unlike towers, creeps receive their faction's full upgrade
        /// list at spawn, Stun and Speed included, and their controller is wired to both MoveUnit
        /// and UseAbility.
        /// </summary>
        public bool AddCreep(Creep creep)
        {
            creep.AddModifiers(UpgradeManager.GetInstance().GetUpgradeModifiers(creep.Owner.Faction, creep.GetType()));
            IInputHandler creepController = new CreepAIController(creep, this);
            creep.Controller = creepController;
            controllers.Add(creepController);
            creepController.MoveUnit += creep.Move;
            creepController.UseAbility += creep.UseAbility;
            creeps.Add(creep);
            return true;
        }

        /// <summary>
        /// A hero with no health that is still Alive dies once, leaves heroes, and has UseAbility
        /// unhooked, so its controller cannot fire abilities while dead; MoveUnit stays subscribed.
        /// This uses player1 and player2, so HookupControllers must have run first.
        /// </summary>
        private void HandleHero(Hero hero, GameTime gameTime)
        {
            if (hero.Health <= 0 && hero.Alive)
            {
                hero.Die(gameTime);
                heroes.Remove(hero);
                if (hero == playerHero)
                {
                    player1.UseAbility -= hero.UseAbility;
                }
                else
                {
                    player2.UseAbility -= hero.UseAbility;
                }
            }
            else
            {
                // A dead hero waiting out its cooldown does nothing here. Once ReadyToRespawn, it
                // is revived at its configured spawn point with its starting facing, rejoins
                // heroes, and gets UseAbility hooked back, balancing the unhook on death.
                if (hero.ReadyToRespawn)
                {
                    hero.Revive();
                    if (hero == playerHero)
                    {
                        hero.Position = new Vector3(options.Heroes.PlayerHeroLocation.X, 0, options.Heroes.PlayerHeroLocation.Y);
                        hero.Facing = -MathHelper.PiOver4;
                    }
                    else
                    {
                        hero.Position = new Vector3(options.Heroes.EnemyHeroLocation.X, 0, options.Heroes.EnemyHeroLocation.Y);
                        hero.Facing = 3 * MathHelper.PiOver4;
                    }
                    heroes.Add(hero);
                    if (hero == playerHero)
                    {
                        player1.UseAbility += hero.UseAbility;
                    }
                    else
                    {
                        player2.UseAbility += hero.UseAbility;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves at most one hit per projectile per frame, in a fixed priority. Trees and walls
        /// stop it without effect, while a hero, city, creep or tower not owned by the projectile's
        /// owner receives OnCollision. Every outcome only marks Expired; KillDeadProjectiles does
        /// the removal.
        /// </summary>
        private void CheckForProjectileCollisions(Projectile p)
        {
            if (CollisionDetection.CollisionDetector.SlowIsColliding(p, clutterCollidable))
            {
                p.Expired = true;
                return;
            }
            if (p.Owner != playerHero && playerHero.Alive)
            {
                if (CollisionDetection.CollisionDetector.SlowIsColliding(p, playerHero))
                {
                    p.OnCollision(playerHero);
                    p.Expired = true;
                    return;
                }
            }
            else if (p.Owner != enemyHero && enemyHero.Alive && CollisionDetection.CollisionDetector.SlowIsColliding(p, enemyHero))
            {
                p.OnCollision(enemyHero);
                p.Expired = true;
                return;
            }
            
            // Only cities, creeps and towers whose Owner differs from the projectile's Owner are
            // candidates. The first colliding city, then creep, then tower is taken.
            var hitUnit = CollisionDetection.CollisionDetector.SlowGetColliding(p, cities.Where(c => c.Owner != p.Owner)) as UnitModel;
            if (hitUnit != null)
            {
                p.OnCollision(hitUnit);
                p.Expired = true; 
                return;
            }
            hitUnit = CollisionDetection.CollisionDetector.SlowGetColliding(p, creeps.Where(c => c.Owner != p.Owner)) as UnitModel;
            if (hitUnit != null)
            {
                p.OnCollision(hitUnit);
                p.Expired = true; 
                return;
            }
            hitUnit = CollisionDetection.CollisionDetector.SlowGetColliding(p, towers.Where(t => t.Owner != p.Owner)) as UnitModel;
            if (hitUnit != null)
            {
                p.OnCollision(hitUnit);
                p.Expired = true; 
                return;
            }
            if (CollisionDetection.CollisionDetector.SlowIsColliding(p, walls))
            {
                p.Expired = true; 
                return;
            }
        }

        /// <summary>
        /// Every pickup the hero overlaps this frame hands its modifiers to the hero and is told to
        /// die, so more than one pickup can be taken at once.
        /// </summary>
        private void CheckForPickupCollision(Hero h, GameTime gameTime)
        {
            foreach (Entities.Pickup pickup in pickupManager.Pickups)
            {
                if (CollisionDetection.CollisionDetector.SlowIsColliding(h, pickup))
                {
                    h.AddModifiers(pickup.Modifiers);
                    pickup.Die(gameTime);
                }
            }
        }

        /// <summary>
        /// Expired projectiles get Die first. The list is then rebuilt keeping only projectiles
        /// still inside the map and not expired, so one that leaves the bounds is dropped without
        /// Die being called.
        /// </summary>
        private void KillDeadProjectiles(GameTime gameTime)
        {
            foreach (Projectile p in projectiles)
            {
                if (p.Expired)
                {
                    p.Die(gameTime);
                }
            }
            projectiles = projectiles.Where(p => IsInsideBounds(p.Position) && !p.Expired).ToList();
        }

        /// <summary>
        /// Removes towers, cities and creeps whose health is zero or below, in that order. Each
        /// loses its controller so its AI stops being updated. Heroes are handled in HandleHero
        /// instead.
        /// </summary>
        private void KillDeadUnits(GameTime gameTime)
        {
            //First get rid of old towers
            for (int i = 0; i < towers.Count; i++)
            {
                if (towers[i].Health <= 0)
                {
                    towers[i].Die(gameTime);
                    controllers.Remove(towers[i].Controller);
                    // The i-- after RemoveAt makes the loop re-check the element that shifted into
                    // slot i; without it, the next entry would be skipped.
                    towers.RemoveAt(i--);
                }
            }
            //Then cities
            for (int i = 0; i < cities.Count; i++)
            {
                if (cities[i].Health <= 0)
                {
                    // Messages are written from the player's view. Losing a main city ends the
                    // match with the other hero as winner, reported through GameOver before the
                    // city is removed.
                    if (cities[i].Owner == PlayerHero)
                    {
                        if (cities[i].IsMain)
                        {
                            Logger.AddMessage("Your main city has been destroyed! You have lost the game.", MessageType.GAME_EVENT);
                            FireGameOver(enemyHero);
                        }
                        else
                        {
                            Logger.AddMessage("One of your cities has been destroyed!", MessageType.GAME_EVENT);
                        }
                    }
                    else
                    {
                        if (cities[i].IsMain)
                        {
                            Logger.AddMessage("The enemy's main city has been destroyed! You have won the game!", MessageType.GAME_EVENT);
                            FireGameOver(playerHero);
                        }
                        else
                        {
                            Logger.AddMessage("Enemy city has been destroyed.", MessageType.GAME_EVENT);
                        }
                    }
                    cities[i].Die(gameTime);
                    controllers.Remove(cities[i].Controller);
                    cities.RemoveAt(i--);
                }
            }
            //Finally creeps
            for (int i = 0; i < creeps.Count; i++)
            {
                if (creeps[i].Health <= 0)
                {
                    creeps[i].Die(gameTime);
                    controllers.Remove(creeps[i].Controller);
                    creeps.RemoveAt(i--);
                }
            }
        }
        /// <summary>
        /// Applies a newly bought upgrade to units already on the map; heroes, towers and creeps
        /// created later read their upgrades from UpgradeManager instead. Stun and Speed modifiers
        /// are dropped for every unit type here, and any ability in the upgrade is added to each
        /// matching unit.
        /// </summary>
        public void AddUpgradeToExistingUnits(UpgradeInfo upgrade, Type unitType)
        {
            var modifiersToApply = upgrade.Modifiers.Where(m => m.Type != "Stun" && m.Type != "Speed").ToList(); //Don't let them get applied to creeps :p

            if (unitType == typeof(Hero))
            {
                // If the upgrade's faction is not the player's, it goes to the enemy hero,
                // whatever faction it names.
                if (PlayerHero.Faction == upgrade.Faction)
                {
                    PlayerHero.AddModifiers(modifiersToApply);
                    if (upgrade.Ability != null)
                    {
                        PlayerHero.AddAbility(upgrade.Ability);
                    }
                }
                else
                {
                    EnemyHero.AddModifiers(modifiersToApply);
                    if (upgrade.Ability != null)
                    {
                        EnemyHero.AddAbility(upgrade.Ability);
                    }
                }
            }
            else if (unitType == typeof(Creep))
            {
                // Creeps, towers and cities are filtered by their owner's faction, so only that
                // faction's units change.
                List<Creep> creepsToModify = creeps
                    .Where(c => c.Owner.Faction == upgrade.Faction).ToList();
                creepsToModify
                    .ForEach(c => c.AddModifiers(modifiersToApply));
                if (upgrade.Ability != null)
                {
                    creepsToModify
                        .ForEach(c => c.AddAbility(upgrade.Ability));
                }
            }
            else if (unitType == typeof(Tower))
            {
                List<Tower> towersToModify = towers
                    .Where(t => t.Owner.Faction == upgrade.Faction).ToList();
                towersToModify
                    .ForEach(t => t.AddModifiers(modifiersToApply));
                if (upgrade.Ability != null)
                {
                    towersToModify
                        .ForEach(t => t.AddAbility(upgrade.Ability));
                }
            }
            else if (unitType == typeof(City))
            {
                List<City> citiesToModify = cities
                    .Where(c => c.Owner.Faction == upgrade.Faction).ToList();
                citiesToModify
                    .ForEach(t => t.AddModifiers(modifiersToApply));
                if (upgrade.Ability != null)
                {
                    citiesToModify
                        .ForEach(t => t.AddAbility(upgrade.Ability));
                }
            }
        }

        /// <summary>
        /// Strict comparisons, so a point on the boundary counts as outside. X must lie between the
        /// bottom-right and bottom-left corner X values, with the left one larger, and Z between
        /// the bottom-left and top-left corners. With bottom-left (4000, 0, -4000), bottom-right
        /// (-4000, 0, -4000) and top-left (4000, 0, 4000), (0, 0, 0) is inside and (4000, 0, 0) is
        /// not.
        /// </summary>
        public bool IsInsideBounds(Vector3 vector)
        {
            SceneOptions opts = options.Scene;
            return (vector.X < opts.MapBottomLeftCorner.X &&
                vector.X > opts.MapBottomRightCorner.X &&
                vector.Z > opts.MapBottomLeftCorner.Z &&
                vector.Z < opts.MapTopLeftCorner.Z); ;
        }
        #endregion

        #region Game End
        /// <summary>
        /// Raised with the winning faction when a main city is destroyed.
        /// </summary>
        public event EventHandler<GameStateManagement.GameOverEventArgs> GameOver;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void FireGameOver(Hero winningHero)
        {
            GameStateManagement.GameOverEventArgs args = new GameStateManagement.GameOverEventArgs(winningHero.Faction);
            if (GameOver != null)
            {
                GameOver(this, args);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Stored for other code to read and set; nothing in this class assigns or uses it
        /// otherwise.
        /// </summary>
        public ParticleManager ParticleManager { get { return particleManager; } set { particleManager = value; } }
        #endregion
    }
}
