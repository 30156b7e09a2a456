/*
 * The rules beneath the units: the modifier factory, stun and fear, cooldown adjustment, the
 * health cap, the maximum-health factor, oriented-box and ray intersection, skinned animation and
 * the controllers' event streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.Abilities;
using PoniesVsDragons.CollisionDetection;
using PoniesVsDragons.InputHandling;
using SkinnedModel;
using Xunit;

namespace PoniesVsDragons.Tests
{
    /// <summary>
    /// Every test here runs on the one shared GameHost. The tests that change a hero first start a
    /// new match and work on that match's ModelManager.
    /// </summary>
    [Collection("Game")]
    public class UnitRuleTests
    {
        private readonly GameHost host;

        public UnitRuleTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Starts a match as the pony faction and returns the player's hero. Through models it also
        /// hands back the match's private ModelManager, read by reflection.
        /// </summary>
        private Hero StartAsPony(out ModelManager models)
        {
            models = GameHost.Models(host.StartMatch(Faction.PONY));
            return models.PlayerHero;
        }

        /// <summary>
        /// By default a modifier is not persistent and carries an empty tag. The tag names the
        /// ability that an AbilityDamage modifier applies to.
        /// </summary>
        private static ModifierInfo Info(string type, float duration, float value, bool persistent = false, string tag = "")
        {
            return new ModifierInfo(type, duration, value, persistent, tag);
        }

        /// <summary>
        /// Builds a MOVE event whose vector holds the ground-plane direction. The first component
        /// moves along world X, as the movement tests show.
        /// </summary>
        private static PoniesVsDragonsEventArgs Step(float x, float z)
        {
            return new PoniesVsDragonsEventArgs(new GameTime(), PoniesVsDragonsEventArgs.EventType.MOVE, new Vector2(x, z));
        }

        /// <summary>
        /// Builds an ABILITY event naming the ability by the same key used in the unit's Abilities
        /// table.
        /// </summary>
        private static PoniesVsDragonsEventArgs Use(string ability)
        {
            return new PoniesVsDragonsEventArgs(new GameTime(), PoniesVsDragonsEventArgs.EventType.ABILITY, ability);
        }

        [Fact]
        public void EachModifierTypeBecomesItsEffectAndUnknownTypesAreSkipped()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            float gold = host.Run(() =>
            {
                // Starting at 800 keeps the 300 damage and the 100 heal well inside the maximum,
                // so neither is cut off by the health cap.
                hero.Health = 800;
                var before = hero.Modifiers.ToList();
                // There are fourteen infos but only twelve expected modifiers. NoSuchType is
                // skipped, and SpawnCreeps leaves no modifier on the hero.
                hero.AddModifiers(UnitHelp.Infos(
                    Info("Damage", 0, 300), Info("Heal", 0, 100), Info("Stun", 5, 0), Info("Fear", 5, 0),
                    Info("Speed", 5, 2), Info("AbilityDamage", 5, 1.5f, false, "firebreath"), Info("Gold", 0, 50),
                    Info("OvertimeGold", 5, 0), Info("OvertimeHealth", 5, 0), Info("MaxHealth", 0, 2, true),
                    Info("Cooldown", 0, -1000, true), Info("Respawn", 0, -4, true),
                    Info("SpawnCreeps", 0, 2), Info("NoSuchType", 0, 1)));
                // Except leaves the new modifiers in the order they were added, so the comparison
                // checks both the types and their order. Damage and Heal both become a
                // HealthModifier.
                Assert.Equal(new[]
                {
                    typeof(HealthModifier), typeof(HealthModifier), typeof(StunModifier), typeof(FearModifier),
                    typeof(SpeedModifier), typeof(AbilityDamageModifier), typeof(GoldModifier),
                    typeof(OvertimeGoldModifier), typeof(OvertimeHealthModifier), typeof(MaxHealthModifier),
                    typeof(CooldownModifier), typeof(RespawnModifier),
                }, hero.Modifiers.Except(before).Select(m => m.GetType()).ToArray());
                return hero.Gold;
            });
            // The effects below are checked only after a frame, when the game's Update has applied
            // the added modifiers.
            host.Frames(1);
            host.Run(() =>
            {
                // 800 - 300 + 100, then doubled with the maximum.
                Assert.Equal(2000, hero.MaxHealth);
                // The range around 1200 allows for regeneration during that frame.
                Assert.InRange(hero.Health, 1199f, 1202f);
                Assert.Equal(1, hero.Stuns);
                Assert.Equal(1, hero.Fears);
                Assert.Equal(20f, hero.MaxSpeed);
                // The difference from the gold read before the frame is the Gold modifier's 50,
                // with one unit of margin for gold gained in the same frame.
                Assert.InRange(hero.Gold - gold, 50f, 51f);
                Assert.Equal("firebreath", hero.Modifiers.OfType<AbilityDamageModifier>().Single().Ability);
                // The persistent Cooldown value of -1000 is kept as the hero's cooldown
                // adjustment; the dash test below reads it as milliseconds.
                Assert.Equal(-1000, hero.CooldownAdjustment);
                Assert.Equal(6f, hero.BaseRespawnTime);
            });
        }

        [Fact]
        public void StunnedUnitNeitherMovesNorActsAndFearedUnitRunsTheOtherWay()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            // The stun lasts half a second, and the frame after it lets the game apply it before
            // the checks.
            host.Run(() => hero.AddModifiers(UnitHelp.Infos(Info("Stun", 0.5f, 0))));
            host.Frames(1);
            host.Run(() =>
            {
                Assert.Equal(1, hero.Stuns);
                Vector3 at = hero.Position;
                hero.Move(hero.Controller, Step(1, 0));
                Assert.Equal(at, hero.Position);
                hero.UseAbility(hero.Controller, Use("Hero Attack"));
                // A use while stunned is refused before the ability goes on cooldown, so TimeToUse
                // stays zero and no projectile of the hero's appears.
                Assert.Equal(TimeSpan.Zero, hero.Abilities["Hero Attack"].TimeToUse);
                Assert.DoesNotContain(models.Projectiles, p => p.Owner == hero);
            });

            // The half-second stun wears off within 60 frames; after that, the same move and
            // attack calls take effect.
            host.FramesUntil(() => hero.Stuns == 0, 60);
            host.Run(() =>
            {
                float x = hero.Position.X;
                hero.Move(hero.Controller, Step(1, 0));
                // One MOVE step with direction (1, 0) moves the hero exactly MaxSpeed along X,
                // checked to two decimal places.
                Assert.Equal(x + hero.MaxSpeed, hero.Position.X, 2);
                hero.UseAbility(hero.Controller, Use("Hero Attack"));
                Assert.Contains(models.Projectiles, p => p.Owner == hero);
                hero.AddModifiers(UnitHelp.Infos(Info("Fear", 2, 0)));
            });

            host.Frames(1);
            host.Run(() =>
            {
                Assert.Equal(1, hero.Fears);
                float x = hero.Position.X;
                hero.Move(hero.Controller, Step(1, 0));
                // Under fear, the same step moves the hero MaxSpeed the other way, along -X.
                Assert.Equal(x - hero.MaxSpeed, hero.Position.X, 2);
            });
        }

        [Fact]
        public void CooldownModifiersLengthenOrShortenCooldownsButNotBelowZero()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            host.Run(() =>
            {
                Ability dash = hero.Abilities["Dash"];
                // Dash waits 10 seconds by default. The Cooldown values add up as milliseconds:
                // -3000 leaves 7 seconds, and using Dash puts exactly that on TimeToUse.
                Assert.Equal(TimeSpan.FromSeconds(10), dash.AdjustedTimeToUse(hero));
                hero.AddModifiers(UnitHelp.Infos(Info("Cooldown", 0, -3000)));
                Assert.Equal(TimeSpan.FromSeconds(7), dash.AdjustedTimeToUse(hero));
                hero.UseAbility(hero.Controller, Use("Dash"));
                Assert.Equal(TimeSpan.FromSeconds(7), dash.TimeToUse);

                // The adjustments add up: -3000 - 20000 = -23000 ms, and 10 - 23 seconds is held
                // at zero. Adding 30000 gives +7000 ms, so the wait becomes 17 seconds.
                hero.AddModifiers(UnitHelp.Infos(Info("Cooldown", 0, -20000)));
                Assert.Equal(TimeSpan.Zero, dash.AdjustedTimeToUse(hero));
                hero.AddModifiers(UnitHelp.Infos(Info("Cooldown", 0, 30000)));
                Assert.Equal(TimeSpan.FromSeconds(17), dash.AdjustedTimeToUse(hero));
            });
        }

        [Fact]
        public void TargetedAttacksFireOnlyOnceTheirCooldownHasRunOut()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            host.Run(() =>
            {
                Tower tower = models.Towers.First(t => t.Owner == hero);
                // Rocket is added to the hero's own tower so that all three attack kinds can be
                // tried on the same target.
                tower.AddAbility("Rocket");
                foreach (Tuple<UnitModel, string> attack in new[] { Tuple.Create<UnitModel, string>(hero, "Hero Attack"),
                    Tuple.Create<UnitModel, string>(tower, "Tower Attack"), Tuple.Create<UnitModel, string>(tower, "Rocket") })
                {
                    int before = models.Projectiles.Count;
                    Ability ability = attack.Item1.Abilities[attack.Item2];
                    // Two activations in a row within one frame. Only the first fires a
                    // projectile, and the second leaves the cooldown the first one set untouched.
                    ability.Activate(attack.Item1, models.EnemyHero, models);
                    TimeSpan cooldown = ability.TimeToUse;
                    ability.Activate(attack.Item1, models.EnemyHero, models);
                    Assert.Equal(before + 1, models.Projectiles.Count);
                    Assert.Equal(cooldown, ability.TimeToUse);
                }
            });
        }

        [Fact]
        public void MaxHealthFactorScalesHealthAndGivesItBackWhenRemoved()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            MaxHealthModifier modifier = host.Run(() =>
            {
                // Odd starting values make the rounding visible. 501 × 1.3 = 651.3, so Health is
                // expected near that value, with room for float error and regeneration.
                hero.MaxHealth = 1001;
                hero.Health = 501;
                MaxHealthModifier added = new MaxHealthModifier(hero, 1.3f);
                hero.AddModifier(added);
                return added;
            });
            host.Frames(1);
            host.Run(() =>
            {
                // The Hero Health upgrade's factor: 1001 becomes 1301.3, rounded.
                Assert.Equal(1301, hero.MaxHealth);
                Assert.InRange(hero.Health, 651.25f, 651.6f);
                // Health is set to exactly 651.3 so the expected value after expiry does not
                // depend on regeneration. Removing the factor divides it back: 651.3 / 1.3 = 501.
                hero.Health = 651.3f;
                modifier.Expire();
                Assert.Equal(1001, hero.MaxHealth);
                Assert.InRange(hero.Health, 500.99f, 501.01f);
            });
        }

        [Fact]
        public void HealthNeverExceedsMaxHealthButMayFallBelowZero()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            host.Run(() =>
            {
                hero.Health = hero.MaxHealth + 500;
                // The Health setter clamps at MaxHealth but has no lower bound, so -50 is kept as
                // it is.
                Assert.Equal(hero.MaxHealth, hero.Health);
                hero.Health = -50;
                Assert.Equal(-50f, hero.Health);
                hero.Health = hero.MaxHealth;
                // Healing a hero already at full health must leave it at the cap.
                hero.AddModifiers(UnitHelp.Infos(Info("Heal", 0, 300)));
            });
            // Neither the heal nor the regeneration lifts a full hero over the cap.
            host.Frames(10);
            // Read on the game thread, after the ten frames in which the heal and the regeneration
            // could act.
            Assert.True(host.Run(() => hero.Health == hero.MaxHealth));
        }

        /// <summary>
        /// Builds the axis-aligned box around an oriented box. Its eight local corners are turned
        /// by the box's orientation and shifted by its centre before fitting.
        /// </summary>
        private static BoundingBox Enclosing(BoundingOrientedBox box)
        {
            Vector3[] corners = new BoundingBox(-box.HalfExtent, box.HalfExtent).GetCorners()
                .Select(c => Vector3.Transform(c, box.Orientation) + box.Center).ToArray();
            return BoundingBox.CreateFromPoints(corners);
        }

        [Fact]
        public void OrientedBoxesIntersectOnlyWhereTheirRotatedShapesOverlap()
        {
            // Two long thin slabs turned 45 degrees, side by side across their thin axis.
            Quaternion turn = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver4);
            // across is the slabs' thin axis after the turn, and along is their long axis.
            Vector3 across = Vector3.Transform(Vector3.UnitZ, turn), along = Vector3.Transform(Vector3.UnitX, turn);
            Vector3 half = new Vector3(3, 1, 0.2f);
            BoundingOrientedBox slab = new BoundingOrientedBox(Vector3.Zero, half, turn);
            // The centres are 1 apart across a total thickness of 0.4, which leaves a gap of 0.6.
            // Their turned outlines still stick out far enough that the enclosing boxes overlap.
            BoundingOrientedBox beside = new BoundingOrientedBox(across, half, turn);
            // Along the long axis each half reaches 3, so two slabs overlap when their centres are
            // less than 6 apart. 5 overlaps and 7 does not.
            BoundingOrientedBox inLine = new BoundingOrientedBox(along * 5, half, turn);
            BoundingOrientedBox farAlong = new BoundingOrientedBox(along * 7, half, turn);

            // Their enclosing axis-aligned boxes overlap, the slabs themselves do not.
            Assert.True(Enclosing(slab).Intersects(Enclosing(beside)));
            Assert.False(slab.Intersects(ref beside));
            // Testing both orders checks that the result does not depend on which box is asked.
            Assert.False(beside.Intersects(ref slab));
            Assert.True(slab.Intersects(ref inLine));
            Assert.False(slab.Intersects(ref farAlong));

            // The path CollisionDetector takes: a mesh box scaled, turned and moved into place.
            BoundingOrientedBox mesh = BoundingOrientedBox.CreateFromBoundingBox(
                new BoundingBox(new Vector3(-3, -1, -0.2f), new Vector3(3, 1, 0.2f)));
            // The cube sits 5 along Z from the mesh's placed centre (100, 0, 0), with a half size
            // of 0.5.
            BoundingOrientedBox cube = new BoundingOrientedBox(new Vector3(100, 0, 2 * 2.5f), new Vector3(0.5f), Quaternion.Identity);
            // Scaled by 2, the long half-extent becomes 6. Turned a quarter round about Up, it
            // lies along Z and reaches the cube at Z 4.5 to 5.5.
            BoundingOrientedBox placed = mesh.Transform(2, Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2), new Vector3(100, 0, 0));
            Assert.True(placed.Intersects(ref cube));
            // Unturned, the scaled slab reaches only 0.4 along Z, so it misses the cube.
            Assert.False(mesh.Transform(2, Quaternion.Identity, new Vector3(100, 0, 0)).Intersects(ref cube));
        }

        /// <summary>A unit-less model whose only mesh lies one unit along +X from its origin.</summary>
        private Model OffsetMeshModel()
        {
            // The mesh has no parts and the model has no bones. Only the bounding sphere, centred
            // one unit along +X, gives the mesh its place for the ray test.
            ModelMesh mesh = new ModelMesh(host.Game.GraphicsDevice, new List<ModelMeshPart>());
            mesh.Name = "body";
            mesh.BoundingSphere = new BoundingSphere(Vector3.UnitX, 0.5f);
            return new Model(host.Game.GraphicsDevice, new List<ModelBone>(), new List<ModelMesh> { mesh });
        }

        [Fact]
        public void RaysHitATurnedModelWhereItsMeshesAre()
        {
            host.ToMainMenu();
            host.Run(() =>
            {
                // Scaled by 50 and turned a quarter round, the mesh sits 50 along -Z.
                BasicModel turned = new BasicModel(OffsetMeshModel(), null, Vector3.Zero) { Facing = MathHelper.PiOver2 };
                // Both rays start far off along -X and travel along +X. Only the one at Z = -50
                // passes through the turned mesh; the one at Z = 0 misses it.
                Assert.True(CollisionDetector.SlowIsColliding(new Ray(new Vector3(-500, 0, -50), Vector3.UnitX), turned));
                Assert.False(CollisionDetector.SlowIsColliding(new Ray(new Vector3(-500, 0, 0), Vector3.UnitX), turned));
            });
        }

        [Fact]
        public void SkinnedAnimationPlaysOnWhileTheUnitKeepsStandingStill()
        {
            host.ToMainMenu();
            host.Run(() =>
            {
                // One bone, lifted by 1 at 0.1 seconds into the one-second idle loop.
                AnimationClip idle = new AnimationClip(TimeSpan.FromSeconds(1),
                    new[] { new Keyframe(0, TimeSpan.FromSeconds(0.1), Matrix.CreateTranslation(0, 1, 0)) });
                Model model = new Model(host.Game.GraphicsDevice, new List<ModelBone>(), new List<ModelMesh>());
                // The same clip is stored as both idle and run, so the result holds whichever one
                // the unit plays. The single bone has identity bind poses and parent -1, which
                // makes it the root.
                model.Tag = new SkinningData(new Dictionary<string, AnimationClip> { { "idle", idle }, { "run", idle } },
                    new[] { Matrix.Identity }, new[] { Matrix.Identity }, new[] { -1 });
                BasicModel unit = new BasicModel(model, null, Vector3.Zero);
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
                // Twelve updates of 1/60 second add up to 0.2 seconds, past the keyframe at 0.1
                // seconds. The unit never moves during them.
                for (int i = 0; i < 12; i++)
                {
                    unit.Update(frame);
                }
                AnimationPlayer player = (AnimationPlayer)typeof(BasicModel)
                    .GetField("animationPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(unit);
                // With an identity inverse bind pose, the bone's skin transform carries the
                // keyframe's lift of 1 in Y unchanged.
                Assert.Equal(1f, player.GetSkinTransforms()[0].Translation.Y);
            });
        }

        /// <summary>Runs at each faction, so the AI hero has Rainbow Laser once and Firebreath once.</summary>
        [Theory]
        [InlineData(Faction.PONY)]
        [InlineData(Faction.DRAGON)]
        public void HeroAIWithNothingLeftToTargetStillUpdates(Faction playerFaction)
        {
            ModelManager models = GameHost.Models(host.StartMatch(playerFaction));
            host.Run(() =>
            {
                // The cities are copied first so that the finally block can put back exactly the
                // original list, and the match keeps running normally afterwards.
                List<City> cities = models.Cities.ToList();
                // Removing the player's cities leaves the enemy AI with no enemy city to choose as
                // a target.
                models.Cities.RemoveAll(c => c.Owner == models.PlayerHero);
                try
                {
                    // Two seconds in, the AI looks for a target and finds no enemy city.
                    new HeroAIController(models.EnemyHero, models).Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(2)));
                }
                finally
                {
                    models.Cities.Clear();
                    models.Cities.AddRange(cities);
                }
            });
        }

        [Fact]
        public void EveryControllerForwardsItsEventsToAllEvents()
        {
            ModelManager models;
            Hero hero = StartAsPony(out models);
            // A creep's controller is needed below, so the test waits for the first creeps to
            // spawn.
            host.FramesUntil(() => models.Creeps.Any(), 600);
            Dictionary<string, List<PoniesVsDragonsEventArgs.EventType>> seen = new Dictionary<string, List<PoniesVsDragonsEventArgs.EventType>>();
            host.Run(() =>
            {
                Tower tower = models.Towers.First(t => t.Owner == hero);
                Dictionary<string, IInputHandler> controllers = new Dictionary<string, IInputHandler>
                {
                    { "keyboard", hero.Controller }, { "hero AI", models.EnemyHero.Controller }, { "tower", tower.Controller },
                    { "city", models.Cities.First(c => c.Owner == hero).Controller }, { "creep", models.Creeps.First().Controller },
                };
                foreach (KeyValuePair<string, IInputHandler> controller in controllers)
                {
                    // Each handler adds to its own list, captured in the closure. Both the
                    // handlers and the FramesUntil condition run on the game thread, so the lists
                    // are never touched from two threads at once.
                    List<PoniesVsDragonsEventArgs.EventType> events = seen[controller.Key] = new List<PoniesVsDragonsEventArgs.EventType>();
                    controller.Value.AllEvents += (sender, e) => events.Add(e.Event);
                }
                // The enemy hero stands stunned in the tower's range.
                Hero enemy = models.EnemyHero;
                enemy.AddModifier(new StunModifier(enemy, TimeSpan.FromSeconds(60)));
                // The stun keeps the enemy hero 200 units from the tower for the rest of the test,
                // so the tower has a target to attack.
                enemy.Position = tower.Position + new Vector3(200, 0, 0);
            });
            // The keyboard controller reads the keyboard itself, so key 4 has to be held on the X
            // display.
            host.HoldKey("4");
            PoniesVsDragonsEventArgs.EventType ability = PoniesVsDragonsEventArgs.EventType.ABILITY;
            // The keyboard, tower and city controllers must each raise an ABILITY event. For the
            // AI hero and the creep, any forwarded event is enough.
            host.FramesUntil(() => seen["keyboard"].Contains(ability) && seen["tower"].Contains(ability)
                && seen["city"].Contains(ability) && seen["hero AI"].Any() && seen["creep"].Any(), 600);
        }
    }
}
