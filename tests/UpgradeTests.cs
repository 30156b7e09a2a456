/*
 * Checks the upgrade system inside a live match driven by GameHost: buying through the upgrade
 * screen with keys, the rules PurchaseUpgrade enforces, the reset of every purchase when a new
 * match starts, and that units made after a purchase carry its effects. Each test first starts its
 * own match with host.StartMatch and then reads or changes game state only inside host.Run, with
 * host.Frames or FramesUntil letting the game update in between. UpgradeManager is reached through
 * GetInstance, so its state outlives a match, which is why one test checks that a new match clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.Abilities;
using PoniesVsDragons.GameStateManagement;
using Xunit;

namespace PoniesVsDragons.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one at a time, so these never overlap with UnitTests,
    /// which drive the same game through the shared host.
    /// </summary>
    [Collection("Game")]
    public class UpgradeTests
    {
        private readonly GameHost host;

        public UpgradeTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void UpgradeKeyOpensTheTreeAndEnterBuysTheSelectedUpgrade()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(match);
            // The screen selects whatever icon the mouse rests on, so keep the mouse off the trees.
            host.MoveMouse(1200, 700);
            // 5000 gold is well above what the three purchases below need, so the screen refuses
            // nothing for lack of money.
            host.Run(() => { models.PlayerHero.Gold = 5000; });

            // The upgrade screen is expected to be on top as soon as HoldKey returns, with no
            // extra frames waited.
            host.HoldKey("u");
            Assert.IsType<UpgradeScreen>(host.TopScreen());
            // The asserts below read Purchased from these references after the key presses, so
            // they rely on GetUpgrade returning the very entries the manager marks as bought.
            UpgradeManager upgrades = UpgradeManager.GetInstance();
            UpgradeInfo towerDamage = upgrades.GetUpgrade(Faction.PONY, "Tower Damage");
            UpgradeInfo slowing = upgrades.GetUpgrade(Faction.PONY, "Slowing Towers");
            UpgradeInfo rocket = upgrades.GetUpgrade(Faction.PONY, "Rocket Towers");

            // The roots are laid out Creep Damage, Tower Damage, Hero Health; Right moves to the
            // tower tree and Enter buys its root.
            float before = host.Run(() => models.PlayerHero.Gold);
            host.Press(Keys.Right);
            host.Press(Keys.Enter);
            Assert.True(towerDamage.Purchased);
            // Exact equality: the cost is taken once and only once, for example 5000 minus the
            // cost of Tower Damage.
            Assert.Equal(before - towerDamage.Cost, host.Run(() => models.PlayerHero.Gold));
            host.Run(() =>
            {
                foreach (Tower tower in models.Towers)
                {
                    // Every tower is checked, so the tower attack boost must reach the player's
                    // towers and must not reach the enemy's.
                    bool boosted = tower.Modifiers.OfType<AbilityDamageModifier>().Any(m => m.Ability == "tower attack");
                    Assert.Equal(tower.Owner == models.PlayerHero, boosted);
                }
            });

            // Down to Tower Health, Right to Slowing Towers, Down to Rocket Towers, buying on the
            // way; the towers already standing then carry the Rocket ability.
            host.Press(Keys.Down);
            host.Press(Keys.Right);
            host.Press(Keys.Enter);
            host.Press(Keys.Down);
            host.Press(Keys.Enter);
            Assert.True(slowing.Purchased);
            Assert.True(rocket.Purchased);
            // The three costs are all taken from the gold read before the first purchase, so any
            // double charge or free purchase breaks this equality.
            Assert.Equal(before - towerDamage.Cost - slowing.Cost - rocket.Cost, host.Run(() => models.PlayerHero.Gold));
            host.Run(() =>
            {
                Assert.Contains(models.Towers, t => t.Owner == models.PlayerHero);
                foreach (Tower tower in models.Towers)
                {
                    Assert.Equal(tower.Owner == models.PlayerHero, tower.Abilities.ContainsKey("Rocket"));
                    // Slowing is an on-hit effect for the tower's targets, never the tower's own.
                    Assert.Empty(tower.Modifiers.OfType<SpeedModifier>());
                }
            });

            // Pressing U again closes the tree; up to 120 frames are allowed for the match screen
            // to return to the top.
            host.Press(Keys.U);
            host.FramesUntil(() => host.TopScreen() == match, 120);
        }

        [Fact]
        public void PurchaseNeedsTheGoldTheParentAndAnUnboughtUpgrade()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(match);
            host.Run(() =>
            {
                UpgradeManager upgrades = UpgradeManager.GetInstance();
                Hero hero = models.PlayerHero;
                UpgradeInfo creepDamage = upgrades.GetUpgrade(Faction.PONY, "Creep Damage");
                UpgradeInfo creepHealth = upgrades.GetUpgrade(Faction.PONY, "Creep Health");

                // One gold short: refused, nothing taken.
                hero.Gold = creepDamage.Cost - 1;
                // PurchaseUpgrade reports success as a bool and, on refusal, must leave both the
                // gold and the Purchased flag untouched.
                Assert.False(upgrades.PurchaseUpgrade(hero, "Creep Damage"));
                Assert.False(creepDamage.Purchased);
                Assert.Equal(creepDamage.Cost - 1, hero.Gold);

                // Exactly enough: bought, the cost taken.
                hero.Gold = creepDamage.Cost;
                Assert.True(upgrades.PurchaseUpgrade(hero, "Creep Damage"));
                Assert.True(creepDamage.Purchased);
                Assert.Equal(0, hero.Gold);

                // With this much gold, every refusal below can only come from the purchase rules,
                // not from a lack of money.
                hero.Gold = 10000;
                // Bought twice: refused.
                Assert.False(upgrades.PurchaseUpgrade(hero, "Creep Damage"));
                // A child before its parent (Creep Regeneration hangs under Creep Health): refused.
                Assert.False(upgrades.PurchaseUpgrade(hero, "Creep Regeneration"));
                // Another faction's upgrade, or no such upgrade: refused without throwing.
                Assert.False(upgrades.PurchaseUpgrade(hero, "Antimorale"));
                Assert.False(upgrades.PurchaseUpgrade(hero, "No Such Upgrade"));
                // The gold is still 10000, so none of the four refused calls took anything.
                Assert.Equal(10000, hero.Gold);
                Assert.False(upgrades.GetUpgrade(Faction.PONY, "Creep Regeneration").Purchased);
                Assert.False(upgrades.GetUpgrade(Faction.DRAGON, "Antimorale").Purchased);

                // With the parent bought the child may be bought.
                Assert.True(upgrades.PurchaseUpgrade(hero, "Creep Health"));
                Assert.Equal(10000 - creepHealth.Cost, hero.Gold);
            });
        }

        [Fact]
        public void ANewMatchStartsWithNothingBought()
        {
            GameplayScreen first = host.StartMatch(Faction.PONY);
            ModelManager firstModels = GameHost.Models(first);
            host.Run(() =>
            {
                UpgradeManager upgrades = UpgradeManager.GetInstance();
                firstModels.PlayerHero.Gold = 10000;
                firstModels.EnemyHero.Gold = 10000;
                foreach (string name in new[] { "Tower Damage", "Slowing Towers", "Rocket Towers", "Hero Health" })
                {
                    Assert.True(upgrades.PurchaseUpgrade(firstModels.PlayerHero, name), name);
                }
                // The enemy hero also buys an upgrade, so the reset checked below must cover both
                // factions, not only the player's.
                Assert.True(upgrades.PurchaseUpgrade(firstModels.EnemyHero, "Creep Damage"));
            });

            GameplayScreen second = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(second);
            // A fresh ModelManager shows the second match built new units rather than reusing the
            // first match's.
            Assert.NotSame(firstModels, models);
            host.Run(() =>
            {
                UpgradeManager upgrades = UpgradeManager.GetInstance();
                foreach (Faction faction in new[] { Faction.PONY, Faction.DRAGON })
                {
                    // Selecting names makes a failure list which upgrades stayed bought.
                    Assert.Empty(upgrades.GetUpgradesForFaction(faction).Where(u => u.Purchased).Select(u => u.Name));
                }
                // The new match's units were made without the old match's upgrades.
                foreach (Tower tower in models.Towers)
                {
                    Assert.False(tower.Abilities.ContainsKey("Rocket"));
                    Assert.Empty(tower.Modifiers.OfType<AbilityDamageModifier>());
                }
                Assert.Empty(models.PlayerHero.Modifiers.OfType<MaxHealthModifier>());
                // And the first upgrade of a tree can be bought again.
                models.PlayerHero.Gold = 10000;
                // A root bought in the first match can be bought again only if its Purchased flag
                // was cleared.
                Assert.True(upgrades.PurchaseUpgrade(models.PlayerHero, "Tower Damage"));
            });
        }

        [Fact]
        public void UnitsMadeAfterAPurchaseCarryItsModifiersAndAbilities()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(match);
            OptionManager options = OptionManager.GetInstance();
            // Filled inside host.Run and checked outside it after frames have passed.
            List<Creep> spawned = null;
            Tower built = null;
            host.Run(() =>
            {
                UpgradeManager upgrades = UpgradeManager.GetInstance();
                models.PlayerHero.Gold = 10000;
                foreach (string name in new[] { "Creep Damage", "Creep Health", "More Creeps", "Exploding Creeps",
                                                "Tower Damage", "Tower Health", "Slowing Towers", "Rocket Towers" })
                {
                    Assert.True(upgrades.PurchaseUpgrade(models.PlayerHero, name), name);
                }

                // A wave from the player's main city, made the way its Spawn Creeps ability makes
                // one, and a tower placed beside that city.
                City main = models.Cities.First(c => c.Owner == models.PlayerHero && c.IsMain);
                int before = models.Creeps.Count;
                // Calls the ability directly on the main city, so the creep wave is made now
                // rather than on the ability's schedule.
                new SpawnCreeps().Activate(main, models);
                // Skip(before) takes only the creeps added by this wave, which relies on new
                // creeps being appended to the end of the list.
                spawned = models.Creeps.Skip(before).ToList();
                built = AddTowerNear(models, main.Position);
            });
            Assert.NotEmpty(spawned);
            Assert.NotNull(built);
            // Modifiers take effect on the unit's next Update.
            host.Frames(2);

            host.Run(() =>
            {
                foreach (Creep creep in spawned)
                {
                    Assert.Contains(creep.Modifiers.OfType<AbilityDamageModifier>(), m => m.Ability == "creep attack");
                    // Creep Health scales max health by 1.3 and the result is truncated to an int;
                    // a base of 250, for example, gives 325.
                    Assert.Equal((int)(options.Creeps.CreepHealth * 1.3f), creep.MaxHealth);
                    Assert.True(creep.Abilities.ContainsKey("Explode"));
                }
                Assert.Contains(built.Modifiers.OfType<AbilityDamageModifier>(), m => m.Ability == "tower attack");
                // Tower Health scales by 1.5; a base of 400, for example, gives 600.
                Assert.Equal((int)(options.Towers.TowerHealth * 1.5f), built.MaxHealth);
                Assert.True(built.Abilities.ContainsKey("Rocket"));
                Assert.Empty(built.Modifiers.OfType<SpeedModifier>());
            });
        }

        /// <summary>Places a player tower on the first free spot around a point, as Build Tower does.</summary>
        private static Tower AddTowerNear(ModelManager models, Vector3 centre)
        {
            // Tries three rings of 16 spots each, 22.5 degrees apart, so at most 48 placements;
            // the first spot is centre plus (500, 0, 0) and i = 4 lies at centre plus about (0, 0,
            // 500).
            foreach (float radius in new[] { 500f, 700f, 900f })
            {
                for (int i = 0; i < 16; i++)
                {
                    float angle = MathHelper.TwoPi * i / 16;
                    Vector3 spot = centre + new Vector3((float)Math.Cos(angle) * radius, 0, (float)Math.Sin(angle) * radius);
                    Tower tower = new Tower(AssetManager.GetModel("pony_tower"), models, spot,
                        OptionManager.GetInstance().Towers.TowerHealth, models.PlayerHero);
                    // AddTower returns false for a spot it refuses, and the tower made for that
                    // spot is simply dropped.
                    if (models.AddTower(tower))
                    {
                        return tower;
                    }
                }
            }
            // Every spot was refused; the caller asserts that the result is not null.
            return null;
        }


    }
}
