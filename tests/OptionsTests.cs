/*
 * Checks that the ability and upgrade data loaded at startup refer only to sounds, textures and
 * upgrades that exist. Each test goes back to the main menu, then on the game thread gathers every
 * broken reference into a list. It asserts that the list is empty, so a single failure names all
 * the missing entries at once. Sounds are looked up in AudioManager's private sound dictionary,
 * read by reflection. Textures count as missing when AssetManager.GetTexture throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace PoniesVsDragons.Tests
{
    [Collection("Game")]
    public class OptionsTests
    {
        private readonly GameHost host;

        public OptionsTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void EveryAbilityNamesLoadedSoundsAndTextures()
        {
            // Waiting for the main menu means the logo screen has finished loading the assets that
            // the lookups below expect.
            host.ToMainMenu();
            List<string> missing = host.Run(() =>
            {
                // The keys of this private dictionary are the sound names that AudioManager can
                // play, so a missing key means that name was never loaded.
                Dictionary<string, string> sounds = (Dictionary<string, string>)typeof(AudioManager)
                    .GetField("soundDictionary", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(AudioManager.GetInstance());
                List<string> problems = new List<string>();
                // Without this check, an empty ability table would pass the loop below with no
                // problems found.
                Assert.NotEmpty(OptionManager.GetInstance().Abilities);
                foreach (AbilityInfo ability in OptionManager.GetInstance().Abilities.Values)
                {
                    // Only the values of SoundName and TauntName are names to check; their keys
                    // are not looked up.
                    foreach (string sound in ability.SoundName.Values)
                    {
                        if (!sounds.ContainsKey(sound)) problems.Add(ability.Name + ": sound " + sound);
                    }
                    foreach (string taunt in ability.TauntName.Values)
                    {
                        if (!sounds.ContainsKey(taunt)) problems.Add(ability.Name + ": taunt " + taunt);
                    }
                    if (!TextureLoaded(ability.SpriteName)) problems.Add(ability.Name + ": sprite " + ability.SpriteName);
                }
                return problems;
            });
            Assert.Empty(missing);
        }

        [Fact]
        public void EveryUpgradeHasALoadedTextureAndChildrenThatExist()
        {
            host.ToMainMenu();
            List<string> missing = host.Run(() =>
            {
                UpgradeManager upgrades = UpgradeManager.GetInstance();
                List<string> problems = new List<string>();
                foreach (Faction faction in new[] { Faction.PONY, Faction.DRAGON })
                {
                    // Checked for each faction, so a faction with no upgrades fails instead of
                    // passing vacuously.
                    Assert.NotEmpty(upgrades.GetUpgradesForFaction(faction));
                    foreach (UpgradeInfo upgrade in upgrades.GetUpgradesForFaction(faction))
                    {
                        if (!TextureLoaded(upgrade.SpriteName)) problems.Add(faction + " " + upgrade.Name + ": sprite " + upgrade.SpriteName);
                        if (upgrade.UnitType == null) problems.Add(faction + " " + upgrade.Name + ": no unit type");
                        foreach (string child in upgrade.Children)
                        {
                            // Children are resolved within the same faction, so a child that
                            // exists only for the other faction is reported as missing.
                            if (upgrades.GetUpgrade(faction, child) == null) problems.Add(faction + " " + upgrade.Name + ": child " + child);
                        }
                    }
                }
                return problems;
            });
            Assert.Empty(missing);
        }

        /// <summary>
        /// Only KeyNotFoundException counts as missing; any other exception escapes, and host.Run
        /// rethrows it on the test thread.
        /// </summary>
        private static bool TextureLoaded(string name)
        {
            try
            {
                AssetManager.GetTexture(name);
                return true;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }
    }
}
