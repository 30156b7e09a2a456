/*
 * Tests the game's console commands by typing lines into GameConsole during a started match, then
 * comparing the output lines each command adds with the game state it reads or changes. Enter
 * clears any leftover typed text, types a line one character at a time, runs it with '\r' and
 * returns only the lines after the echo. Tests that open the console close it again in a finally
 * block, and tests that change options put the old values back. This matters because later tests
 * read the same OptionManager instance. The save test also checks the written XML file and loads
 * it back through OptionManager's non-public constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using PoniesVsDragons.GameStateManagement;
using XNAGameConsole;
using Xunit;

namespace PoniesVsDragons.Tests
{
    /// <summary>
    /// The game's own console commands (src/ConsoleCommands, registered by Game1 and
    /// GameplayScreen), run through the console's typed line in a real match.
    /// </summary>
    [Collection("Game")]
    public class ConsoleCommandTests
    {
        /// <summary>
        /// Shared game host given by xUnit; test code reads and changes game state inside its Run
        /// lambdas.
        /// </summary>
        private readonly GameHost host;

        public ConsoleCommandTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void HeroCommandsReportMoveTurnAndRespawnTheHeroes()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(match);
            GameConsole console = host.Game.Console;
            // Held so the finally block can assign this HeroOptions object back to the options.
            HeroOptions heroOptions = host.Run(() => OptionManager.GetInstance().Heroes);
            // Declared outside the lambda so the facing set inside Run can be waited on by
            // FramesUntil afterwards.
            float target = 0;
            // Typed with the console open, as the player types: the keyboard controller then
            // leaves the hero's facing alone.
            host.Run(() => console.Toggle());
            try
            {
                host.Run(() =>
                {
                    Vector3 start = models.PlayerHero.Position;
                    // Assert.Single also checks that getheropos printed exactly one line.
                    Assert.Contains(start.ToString(), Assert.Single(Enter(console, "getheropos player")));

                    // The two numbers go to X and Z with Y left at zero, so "100 200" gives (100,
                    // 0, 200).
                    Assert.Equal(new[] { "Player hero moved to " + new Vector3(100, 0, 200) },
                                 Enter(console, "setheropos player 100 200"));
                    Assert.Equal(new Vector3(100, 0, 200), models.PlayerHero.Position);
                    Assert.Contains(new Vector3(100, 0, 200).ToString(), Assert.Single(Enter(console, "getheropos player")));

                    float facing = models.PlayerHero.Facing;
                    // 90 degrees is about 1.5708 radians (Pi/2). DesiredFacing must match facing
                    // plus that to 4 decimal places, while Facing itself changes only over later
                    // frames.
                    Assert.Equal(new[] { "Player hero rotated by 90 degrees" }, Enter(console, "setherofacing player 90"));
                    target = models.PlayerHero.DesiredFacing;
                    Assert.Equal(facing + MathHelper.PiOver2, target, 4);

                    Assert.Equal(new[] { "Enemy hero spawn point moved to " + new Vector2(10, 20) },
                                 Enter(console, "setherospawnpos enemy 10 20"));
                    // Only the enemy spawn point changes; the player spawn point must still equal
                    // the value held before the command.
                    Assert.Equal(new Vector2(10, 20), OptionManager.GetInstance().Heroes.EnemyHeroLocation);
                    Assert.Equal(heroOptions.PlayerHeroLocation, OptionManager.GetInstance().Heroes.PlayerHeroLocation);
                });
                // The hero eases round to the new facing over the next frames.
                host.FramesUntil(() => AngleBetween(models.PlayerHero.Facing, target) < 1e-3f, 120);
                // The hero did not move while it turned.
                Assert.Equal(new Vector3(100, 0, 200), host.Run(() => models.PlayerHero.Position));
            }
            finally
            {
                // Toggle flips the state, so it is called only while the console is still open.
                host.Run(() =>
                {
                    OptionManager.GetInstance().Heroes = heroOptions;
                    if (console.Opened)
                    {
                        console.Toggle();
                    }
                });
            }
        }

        [Fact]
        public void AbilityUpgradeAndSaveCommandsReadAndChangeTheOptions()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(match);
            GameConsole console = host.Game.Console;
            // Kept with its cooldown so the finally block can set the cooldown back on the same
            // object that the command changes.
            AbilityInfo heroAttack = host.Run(() => OptionManager.GetInstance().Abilities["hero attack"]);
            float cooldown = heroAttack.Cooldown;
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own file.
            // Dropping the extension turns ".../consolecommandtests-<id>.xml" into the folder
            // ".../consolecommandtests-<id>".
            string file = Path.Combine(Path.GetTempPath(), "consolecommandtests-" + Guid.NewGuid().ToString("N") + ".xml");
            string folder = Path.ChangeExtension(file, null);
            try
            {
                host.Run(() =>
                {
                    Dictionary<string, AbilityInfo> abilities = OptionManager.GetInstance().Abilities;

                    List<string> list = Enter(console, "getability");
                    Assert.Equal("List of Abilities:", list[0]);
                    // Blank lines are dropped and both sides are sorted, so the listing order does
                    // not matter, only that each ability name appears once.
                    Assert.Equal(abilities.Keys.OrderBy(k => k), list.Skip(1).Where(l => l.Length > 0).OrderBy(l => l));

                    // The quoted name reaches the command as a single argument, quotes included.
                    List<string> shown = Enter(console, "getability \"hero attack\"");
                    Assert.Contains("Ability: hero attack", shown);
                    // Built with float.ToString, so it matches the command's text for the
                    // unchanged cooldown.
                    Assert.Contains("Cooldown: " + cooldown, shown);

                    Assert.Equal(new[] { "Cooldown adjusted to 2" }, Enter(console, "setability \"hero attack\" cooldown 2"));
                    Assert.Equal(2f, abilities["hero attack"].Cooldown);
                    Assert.Contains("Cooldown: 2", Enter(console, "getability \"hero attack\""));

                    // The player's upgrades only, each listed by name.
                    Faction faction = models.PlayerHero.Faction;
                    List<string> upgrades = Enter(console, "getupgrades player");
                    Assert.Equal("List of Upgrades:", upgrades[0]);
                    // Checks the player's upgrades only, so each "Name: " line must belong to the
                    // player's faction and none may be missing.
                    List<UpgradeInfo> expected = UpgradeManager.GetInstance().GetUpgradesForFaction(faction);
                    Assert.NotEmpty(expected);
                    Assert.Equal(expected.Count, upgrades.Count(l => l.StartsWith("Name: ")));
                    // Every "Faction: " line must name the player's faction; a line for another
                    // faction would fail here.
                    Assert.All(upgrades.Where(l => l.StartsWith("Faction: ")), l => Assert.Equal("Faction: " + faction, l));
                    foreach (UpgradeInfo upgrade in expected)
                    {
                        Assert.Contains("Name: " + upgrade.Name, upgrades);
                    }

                    // The saved file holds the options as they are now, the changed cooldown too.
                    Assert.Equal(new[] { "Successfully saved options to " + file }, Enter(console, "saveoptions " + file));
                });
                // The file is read outside Run: the root must be "options", and the "hero attack"
                // Ability element under AbilityOptions must hold the changed cooldown.
                Assert.True(File.Exists(file), "saveoptions wrote no file");
                XElement saved = XDocument.Load(file).Root;
                Assert.Equal("options", saved.Name.LocalName);
                XElement savedAttack = saved.Element("AbilityOptions").Elements("Ability")
                    .Single(a => (string)a.Element("Name") == "hero attack");
                // The explicit float cast on XElement parses the element's text as an XML float.
                Assert.Equal(2f, (float)savedAttack.Element("Cooldown"));

                // Loaded as the options file, the saved file gives back the options it was saved from.
                Directory.CreateDirectory(folder);
                // The copy is named gameoptions.xml and the new OptionManager is built while
                // folder is the working directory, so a relative path of that name refers to the
                // copy.
                File.Copy(file, Path.Combine(folder, "gameoptions.xml"));
                host.Run(() =>
                {
                    OptionManager current = OptionManager.GetInstance();
                    string workingDirectory = Directory.GetCurrentDirectory();
                    Directory.SetCurrentDirectory(folder);
                    OptionManager loaded;
                    try
                    {
                        // Passing true lets Activator call the non-public parameterless
                        // constructor, which gives an instance separate from GetInstance's.
                        loaded = (OptionManager)Activator.CreateInstance(typeof(OptionManager), true);
                    }
                    finally
                    {
                        // The working directory belongs to the whole process, so it is restored
                        // even when the constructor throws.
                        Directory.SetCurrentDirectory(workingDirectory);
                    }
                    // Compares a sample of settings from each options group, plus the changed
                    // cooldown, between the live and reloaded options.
                    Assert.Equal(current.LogoScreenMinDisplay, loaded.LogoScreenMinDisplay);
                    Assert.Equal(current.LevelOfDetail, loaded.LevelOfDetail);
                    Assert.Equal(current.Cities.PlayerMainLocation, loaded.Cities.PlayerMainLocation);
                    Assert.Equal(current.Towers.EnemyTowerList, loaded.Towers.EnemyTowerList);
                    Assert.Equal(current.Towers.GoldOnKill, loaded.Towers.GoldOnKill);
                    Assert.Equal(current.Heroes.EnemyHeroLocation, loaded.Heroes.EnemyHeroLocation);
                    Assert.Equal(current.Pickups.SpawnInterval, loaded.Pickups.SpawnInterval);
                    Assert.Equal(2f, loaded.Abilities["hero attack"].Cooldown);
                });
            }
            finally
            {
                // Restores the cooldown first. File.Delete raises no error for a missing file; the
                // folder is deleted with its contents only if it was created.
                host.Run(() => heroAttack.Cooldown = cooldown);
                File.Delete(file);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void BadCommandLinesAnswerWithUsageOrErrorAndChangeNothing()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            ModelManager models = GameHost.Models(match);
            GameConsole console = host.Game.Console;
            host.Run(() => console.Toggle());
            try
            {
                host.Run(() =>
                {
                    Vector3 position = models.PlayerHero.Position;
                    // One coordinate gives the usage text; a non-numeric x fails parsing; neither
                    // may move the hero.
                    Assert.Equal(new[] { "Usage: setheropos player x y" }, Enter(console, "setheropos player x"));
                    Assert.Equal(new[] { "Unable to parse coordinates." }, Enter(console, "setheropos player x 5"));
                    Assert.Equal(position, models.PlayerHero.Position);

                    // An unrecognised hero word gives the usage text.
                    Assert.Equal(new[] { "Usage: setherofacing player 10.1" }, Enter(console, "setherofacing nobody 10"));
                    Assert.Equal(new[] { "Unable to parse coordinates" }, Enter(console, "setherospawnpos enemy a b"));

                    AbilityInfo heroAttack = OptionManager.GetInstance().Abilities["hero attack"];
                    float cooldown = heroAttack.Cooldown;
                    // Neither an unparsable value nor an unknown ability may change the stored
                    // cooldown.
                    Assert.Equal(new[] { "Invalid float value for cooldown." }, Enter(console, "setability \"hero attack\" cooldown fast"));
                    Assert.Equal(new[] { "Unrecognized ability: no such" }, Enter(console, "setability \"no such\" cooldown 1"));
                    Assert.Equal(new[] { "Unrecognized ability: no such" }, Enter(console, "getability \"no such\""));
                    Assert.Equal(cooldown, heroAttack.Cooldown);

                    // saveoptions with no file name only prints its usage.
                    Assert.Equal(new[] { "Usage: saveoptions filename.xml" }, Enter(console, "saveoptions"));

                    // The console, not a game command, answers an unknown name with one error line
                    // that names it.
                    string unknown = Assert.Single(Enter(console, "frobnicate 1 2"));
                    Assert.StartsWith("ERROR:", unknown);
                    Assert.Contains("frobnicate", unknown);

                    // help lists every command the game registered, each with its description.
                    List<string> help = Enter(console, "help");
                    string[] names = { "saveoptions", "setheropos", "getheropos", "setherospawnpos",
                                       "setherofacing", "setability", "getability", "getupgrades" };
                    // The text before each line's first ':' is a command name; after sorting, the
                    // list must equal these eight exactly, with none missing or extra.
                    Assert.Equal(names.OrderBy(n => n), help.Select(l => l.Substring(0, l.IndexOf(':'))).OrderBy(n => n));
                    // Requires at least one character after ": ", so every command has a non-empty
                    // description.
                    Assert.All(help, l => Assert.True(l.Length > l.IndexOf(':') + 2, "no description: " + l));
                });
            }
            finally
            {
                host.Run(() =>
                {
                    if (console.Opened)
                    {
                        console.Toggle();
                    }
                });
            }
        }

        [Fact]
        public void ToggleKeyOpensTheConsoleWhichTakesTheKeysAndAgainClosesIt()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            GameConsole console = host.Game.Console;
            host.Run(() =>
            {
                Assert.False(console.Opened);
                // The console's toggle key must be the one set in the game options.
                Assert.Equal(OptionManager.GetInstance().ConsoleKey, console.Options.ToggleKey);
            });
            try
            {
                host.HoldKey("grave");
                Assert.True(host.Run(() => console.Opened), "the console key did not open the console");
                // Read now because text may be left over from earlier lines; the toggle key's own
                // character is never typed.
                string line = host.Run(() => console.InputLine);

                // While it is open a typed key goes to the console's line, not to the match.
                host.HoldKey("p");
                // The key went to the console: the match is still the top screen and the line
                // gained "p".
                Assert.Same(match, host.TopScreen());
                Assert.Equal(line + "p", host.Run(() => console.InputLine));
                // Backspace arrives as '\b' and removes only the "p".
                host.HoldKey("BackSpace");
                Assert.Equal(line, host.Run(() => console.InputLine));

                host.HoldKey("grave");
                // A second press of the same key closes the console and leaves the match on top.
                Assert.False(host.Run(() => console.Opened), "the console key did not close the console");
                Assert.Same(match, host.TopScreen());
            }
            finally
            {
                host.Run(() =>
                {
                    if (console.Opened)
                    {
                        console.Toggle();
                    }
                });
            }
        }

        /// <summary>
        /// Types the line and Enter into the console on the game thread; returns the output lines
        /// it added after the echo of the line.
        /// </summary>
        private static List<string> Enter(GameConsole console, string line)
        {
            // Backspaces clear any partly typed line so that it is not joined to the new one.
            while (console.InputLine.Length > 0)
            {
                console.TypeCharacter('\b');
            }
            int before = console.OutputLines.Count;
            foreach (char c in line)
            {
                console.TypeCharacter(c);
            }
            // '\r' runs the line, which adds the echo first and then any result or error lines.
            console.TypeCharacter('\r');
            List<string> added = console.OutputLines.Skip(before).ToList();
            // The first added line must be the prompt plus the typed line; only the lines after it
            // are returned.
            Assert.Equal(console.Options.Prompt + line, added[0]);
            return added.Skip(1).ToList();
        }


        /// <summary>
        /// Smallest angle between two angles in radians. C#'s % keeps the sign of a-b, so negatives
        /// are moved up by 2π: a=0.1, b=6.2 gives d=-6.1+6.2832=0.1832, and the minimum of 0.1832
        /// and 6.1 is 0.1832.
        /// </summary>
        private static float AngleBetween(float a, float b)
        {
            float d = (a - b) % MathHelper.TwoPi;
            if (d < 0)
            {
                d += MathHelper.TwoPi;
            }
            return Math.Min(d, MathHelper.TwoPi - d);
        }
    }
}
