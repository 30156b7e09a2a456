/*
 * Units in a real match: moving, each hero ability of each faction, death and respawn,
 * building towers, pickups and the end of the match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.Entities;
using PoniesVsDragons.GameStateManagement;
using Xunit;

namespace PoniesVsDragons.Tests
{
    /// <summary>Small helpers shared by the unit tests.</summary>
    internal static class UnitHelp
    {
        /// <summary>Top centre of the screen: the player hero faces and walks along +Z.</summary>
        public const int AheadX = 640, AheadY = 100;

        public static Vector3 Ahead(UnitModel unit, float distance)
        {
            return unit.Position + new Vector3((float)Math.Sin(unit.Facing), 0, (float)Math.Cos(unit.Facing)) * distance;
        }

        public static List<ModifierInfo> Infos(params ModifierInfo[] infos)
        {
            return infos.ToList();
        }
    }

    [Collection("Game")]
    public class UnitTests
    {
        private readonly GameHost host;

        public UnitTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Starts a match, puts the player hero in the empty middle of the map with the mouse ahead
        /// of it, and holds the enemy hero stunned a few hundred units in front, so the enemy AI
        /// neither moves nor fights back.
        /// </summary>
        private ModelManager DuelInTheMiddle(Faction faction)
        {
            ModelManager models = GameHost.Models(host.StartMatch(faction));
            host.MoveMouse(UnitHelp.AheadX, UnitHelp.AheadY);
            host.Run(() => models.PlayerHero.Position = new Vector3(0, 0, -300));
            host.FramesUntil(() => Math.Abs(models.PlayerHero.Facing) < 0.1f, 120);
            host.Run(() =>
            {
                Hero enemy = models.EnemyHero;
                enemy.AddModifier(new StunModifier(enemy, TimeSpan.FromSeconds(60)));
                // No gold, so the AI buys no upgrade (a health upgrade would heal it).
                enemy.Gold = 0;
                enemy.Position = UnitHelp.Ahead(models.PlayerHero, 350);
            });
            host.Frames(2);
            return models;
        }

        [Fact]
        public void RightMouseButtonWalksTheHeroTowardTheCursor()
        {
            ModelManager models = GameHost.Models(host.StartMatch(Faction.PONY));
            Vector3 start = host.Run(() => models.PlayerHero.Position);
            host.Click(UnitHelp.AheadX, UnitHelp.AheadY, 3, 20);
            Vector3 moved = host.Run(() => models.PlayerHero.Position) - start;
            Assert.True(moved.Length() > 100, "hero moved only " + moved);
            Assert.True(moved.Z > 0.9f * moved.Length(), "hero moved " + moved + ", not toward the cursor (+Z)");
        }

        [Fact]
        public void PonyAbilitiesShootLaserHealAndDash()
        {
            ModelManager models = DuelInTheMiddle(Faction.PONY);
            Hero pony = models.PlayerHero, dragon = models.EnemyHero;

            // Hero Attack (left button): a projectile flies ahead and takes 40 from the enemy.
            float before = host.Run(() => dragon.Health);
            host.Click(UnitHelp.AheadX, UnitHelp.AheadY, 1, 3);
            host.FramesUntil(() => dragon.Health < before - 30, 60);
            host.Frames(5);
            Assert.InRange(before - host.Run(() => dragon.Health), 35f, 41f);
            Assert.Empty(host.Run(() => models.Projectiles.Where(p => p.Owner == pony).ToList()));

            // Rainbow Laser (2): six ticks of 30 along the facing.
            before = host.Run(() => dragon.Health);
            host.HoldKey("2");
            host.Frames(90);
            Assert.InRange(before - host.Run(() => dragon.Health), 170f, 181f);
            Assert.True(host.Run(() => pony.Abilities["Rainbow Laser"].TimeToUse > TimeSpan.FromSeconds(6)));

            // Group Heal (3): 250 back to the pony itself.
            host.Run(() => pony.Health = 400);
            host.HoldKey("3");
            Assert.InRange(host.Run(() => pony.Health), 645f, 660f);

            // Dash (4): triple speed for half a second.
            host.HoldKey("4");
            Assert.Equal(30f, host.Run(() => pony.MaxSpeed));
            host.FramesUntil(() => pony.MaxSpeed == 10f, 60);
            Assert.True(host.Run(() => pony.Abilities["Dash"].TimeToUse > TimeSpan.FromSeconds(9)));
        }

        [Fact]
        public void DragonAbilitiesShootBreatheFireRoarAndDash()
        {
            ModelManager models = DuelInTheMiddle(Faction.DRAGON);
            Hero dragon = models.PlayerHero, pony = models.EnemyHero;

            float before = host.Run(() => pony.Health);
            host.Click(UnitHelp.AheadX, UnitHelp.AheadY, 1, 3);
            host.FramesUntil(() => pony.Health < before - 30, 60);

            // Firebreath (2): six ticks of 30 around a point ahead.
            host.Frames(2);
            before = host.Run(() => pony.Health);
            host.HoldKey("2");
            host.Frames(90);
            Assert.InRange(before - host.Run(() => pony.Health), 170f, 181f);

            // Roar (3): the pony nearby is feared for three seconds.
            host.HoldKey("3");
            Assert.Equal(1, host.Run(() => pony.Fears));
            Assert.True(host.Run(() => dragon.Abilities["Roar"].TimeToUse > TimeSpan.FromSeconds(14)));

            // Dash (4) is a dragon's too.
            host.HoldKey("4");
            Assert.Equal(30f, host.Run(() => dragon.MaxSpeed));
        }

        [Fact]
        public void DeadHeroPaysTheOtherAndRespawnsAtFullHealth()
        {
            ModelManager models = GameHost.Models(host.StartMatch(Faction.PONY));
            Hero player = models.PlayerHero, enemy = models.EnemyHero;
            // A Respawn modifier of -9 shortens the 10 second death to one second; the enemy dies
            // far from its spawn point.
            host.Run(() =>
            {
                enemy.AddModifiers(UnitHelp.Infos(new ModifierInfo("Respawn", 0, -9, true, "")));
                enemy.Position = Vector3.Zero;
            });
            host.Frames(1);
            // Damage as large as the full health leaves exactly 0.
            float gold = host.Run(() =>
            {
                enemy.AddModifiers(UnitHelp.Infos(new ModifierInfo("Damage", 0, enemy.MaxHealth, false, "")));
                return player.Gold;
            });
            host.Frames(2);
            host.Run(() =>
            {
                Assert.False(enemy.Alive);
                Assert.DoesNotContain(enemy, models.Heroes);
                Assert.InRange(enemy.RemainingRespawnTime, 0.9f, 1f);
                Assert.InRange(player.Gold - gold, 750f, 752f);
            });
            host.Frames(20);
            Assert.True(host.Run(() => enemy.Health <= 0), "a dead hero's health rose above zero");

            host.FramesUntil(() => enemy.Alive, 120);
            host.Run(() =>
            {
                Assert.Equal(enemy.MaxHealth, enemy.Health);
                Assert.Contains(enemy, models.Heroes);
                Vector2 spawn = OptionManager.GetInstance().Heroes.EnemyHeroLocation;
                // The AI may already have taken a step (or a dash) from the spawn point.
                Assert.InRange((new Vector3(spawn.X, 0, spawn.Y) - enemy.Position).Length(), 0f, 50f);
            });
        }

        [Fact]
        public void BuildTowerNeedsAnOwnCityNearby()
        {
            ModelManager models = GameHost.Models(host.StartMatch(Faction.PONY));
            Hero player = models.PlayerHero;
            host.MoveMouse(UnitHelp.AheadX, UnitHelp.AheadY);
            host.Run(() => player.Position = Vector3.Zero);
            host.FramesUntil(() => Math.Abs(player.Facing) < 0.1f, 120);
            Func<int> ownTowers = () => host.Run(() => models.Towers.Count(t => t.Owner == player));
            int towers = ownTowers();

            // In the middle of the map no own city is in range: nothing is built, no cooldown.
            host.HoldKey("1");
            Assert.Equal(towers, ownTowers());
            Assert.Equal(TimeSpan.Zero, host.Run(() => player.Abilities["Build Tower"].TimeToUse));

            // 400 in front of the own main city the spot 200 ahead is in range.
            Vector3 spot = host.Run(() =>
            {
                City main = models.Cities.Single(c => c.Owner == player && c.IsMain);
                player.Position = main.Position + (UnitHelp.Ahead(player, 1) - player.Position) * 400;
                return UnitHelp.Ahead(player, 200);
            });
            host.HoldKey("1");
            Assert.Equal(towers + 1, ownTowers());
            host.Run(() =>
            {
                Tower built = models.Towers.Last();
                Assert.Same(player, built.Owner);
                Assert.True((built.Position - spot).Length() < 20, "tower at " + built.Position + ", expected " + spot);
                Assert.True(player.Abilities["Build Tower"].TimeToUse > TimeSpan.FromSeconds(29));
            });
        }

        [Fact]
        public void PickupsOfEachKindGiveTheirEffect()
        {
            ModelManager models = GameHost.Models(host.StartMatch(Faction.PONY));
            Hero player = models.PlayerHero;
            PickupManager pickups = (PickupManager)typeof(ModelManager)
                .GetField("pickupManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(models);
            List<Pickup> laid = new List<Pickup>();
            float gold = host.Run(() =>
            {
                PickupOptions values = OptionManager.GetInstance().Pickups;
                player.Health = 500;
                laid.Add(new Pickup(AssetManager.GetModel("coin"), models, player.Position, 0, PickupType.Gold, values.GoldValue));
                laid.Add(new Pickup(AssetManager.GetModel("health_potion"), models, player.Position, 0, PickupType.Health, values.HealthValue));
                laid.Add(new Pickup(AssetManager.GetModel("sword"), models, player.Position, 0, PickupType.Attack, values.AttackValue));
                laid.ForEach(p => { p.Scale = 25f; pickups.Pickups.Add(p); });
                return player.Gold;
            });
            host.FramesUntil(() => !pickups.Pickups.Intersect(laid).Any(), 10);
            host.Frames(1);
            host.Run(() =>
            {
                Assert.InRange(player.Gold - gold, 100f, 102f);
                Assert.InRange(player.Health, 700f, 702f);
                AbilityDamageModifier attack = player.Modifiers.OfType<AbilityDamageModifier>().Single();
                Assert.Equal("hero attack", attack.Ability);
                Assert.Equal(2f, attack.Value);
            });
        }

        /// <summary>Runs at the shipped detail level and at 0, where no particles (and no shield) are made.</summary>
        [Theory]
        [InlineData(null)]
        [InlineData(0)]
        public void DestroyingTheEnemyMainCityWinsTheMatch(int? levelOfDetail)
        {
            int shippedLevel = host.Run(() => OptionManager.GetInstance().LevelOfDetail);
            host.Run(() => OptionManager.GetInstance().LevelOfDetail = levelOfDetail ?? shippedLevel);
            try
            {
                PlayToVictory();
            }
            finally
            {
                host.Run(() => OptionManager.GetInstance().LevelOfDetail = shippedLevel);
            }
        }

        private void PlayToVictory()
        {
            ModelManager models = GameHost.Models(host.StartMatch(Faction.PONY));
            City main = host.Run(() => models.Cities.Single(c => c.Owner == models.EnemyHero && c.IsMain));
            Action<City> destroy = c => c.AddModifiers(UnitHelp.Infos(new ModifierInfo("Damage", 0, c.MaxHealth, false, "")));
            // The main city is shielded while its other cities stand.
            host.Run(() => destroy(main));
            host.Frames(2);
            Assert.Contains(main, host.Run(() => models.Cities.ToList()));

            host.Run(() => models.Cities.Where(c => c.Owner == models.EnemyHero && !c.IsMain).ToList().ForEach(destroy));
            host.Frames(2);
            Assert.Equal(new[] { main }, host.Run(() => models.Cities.Where(c => c.Owner == models.EnemyHero).ToArray()));
            Assert.IsAssignableFrom<GameplayScreen>(host.TopScreen());
            host.Run(() => destroy(main));
            host.FramesUntil(() => host.TopScreen() is MessageBoxScreen, 10);
            host.Press(Keys.Enter);
            host.FramesUntil(() => host.TopScreen() is MainMenuScreen, 600);
        }
    }
}
