/*
 * Spawns a group of the owning faction's creeps around the activating unit, at most once per
 * cooldown. Quantity, sound, sprite and cooldown come from the options entry named by Name, and
 * creep health and speed come from the creep options. Activating with a target ignores the target
 * and does the same.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using PoniesVsDragons.Abilities;

namespace PoniesVsDragons.Abilities
{
    class SpawnCreeps : Ability
    {
        AudioManager audioManager;
        Random r;
        public SpawnCreeps()
        {
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
            r = new Random();
        }

        #region Properties
        public override string Name { get { return "spawn creeps"; } } 
        public override TimeSpan Cooldown
        {
            get
            {
                return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown);
            }
        }
        public override TimeSpan TimeToUse
        {
            get{return timeToUse;}
        }
        
        public override string SpriteName { get { return OptionManager.GetInstance().Abilities[Name].SpriteName; } }
        #endregion

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public override void Activate(UnitModel activator, ModelManager modelManager)
        {
            AbilityInfo info = OptionManager.GetInstance().Abilities[Name];
            // While cooldown remains this does nothing; otherwise it restarts the cooldown before
            // spawning.
            if (timeToUse <= TimeSpan.Zero)
            {
                timeToUse = AdjustedTimeToUse(activator);
                // The lowercased faction name selects both the sound entry and the creep model
                // name, which has the form name_creep.
                audioManager.PlaySoundControlled(info.SoundName[(activator.Owner.Faction.ToString().ToLower())]);
                string type = string.Format("{0}_creep", activator.Owner.Faction.ToString().ToLower());
                int extraCreeps = 0;
                // Only an activator whose exact runtime type is City adds its ExtraCreeps; a
                // subclass of City would not pass this test.
                if (activator.GetType() == typeof(City))
                {
                    extraCreeps = (activator as City).ExtraCreeps;
                }
                // For example, a Quantity of 3 and ExtraCreeps of 2 spawn five creeps.
                for (int k = 0; k < info.Quantity + extraCreeps; k++)
                {
                    // Each creep gets its own random offset from 0 up to 20 units on X and on Z,
                    // never negative, so creeps land on the positive X and Z side of the
                    // activator.
                    modelManager.AddCreep(new Creep(AssetManager.GetModel(type), modelManager,
                        activator.Position
                        + new Vector3((float)r.NextDouble() * 20
                                , 0,(float)r.NextDouble() * 20)
                        , OptionManager.GetInstance().Creeps.CreepHealth, OptionManager.GetInstance().Creeps.CreepSpeed, activator.Owner));
                }

            }
        }
        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            Activate(activator, modelManager);
        }
    }
}
