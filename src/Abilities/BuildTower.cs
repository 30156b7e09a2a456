/*
 * Lets a hero place a tower of its own faction a short way in front of itself. The spot must lie
 * within TowerPlacementOptions/PlacementRange of one of the hero's own cities, and ModelManager
 * must accept the tower (inside the map, clear of towers, trees and cities). Only a placed tower
 * plays the build sound and starts the cooldown, so a refused spot can be tried again at once.
 * Activating with a target ignores the target and does the same.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.Abilities
{
    class BuildTower : Ability
    {
        /// <summary>
        /// How far in front of the hero the tower goes, enough to clear the hero itself.
        /// </summary>
        private const float PLACEMENT_DISTANCE = 200f;

        private AudioManager audioManager;

        public BuildTower()
        {
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        #region Properties
        public override string Name
        {
            get { return "build tower"; }
        }

        public override TimeSpan Cooldown
        {
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown); }
        }

        public override TimeSpan TimeToUse
        {
            get { return timeToUse; }
        }

        public override string SpriteName
        {
            get { return OptionManager.GetInstance().Abilities[Name].SpriteName; }
        }
        #endregion

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager)
        {
            if (timeToUse <= TimeSpan.Zero)
            {
                TowerOptions towerOptions = OptionManager.GetInstance().Towers;
                string faction = activator.Owner.Faction.ToString().ToLower();

                // Facing f points along (sin f, cos f) on the ground.
                Vector3 spot = activator.Position + new Vector3(
                    (float)Math.Sin(activator.Facing) * PLACEMENT_DISTANCE, 0,
                    (float)Math.Cos(activator.Facing) * PLACEMENT_DISTANCE);
                spot.Y = 0;

                bool nearOwnCity = modelManager.Cities.Any(c => c.Owner == activator.Owner
                    && (c.Position - spot).Length() <= towerOptions.PlacementRange);
                if (!nearOwnCity)
                {
                    return;
                }

                Tower tower = new Tower(AssetManager.GetModel(faction + "_tower"), modelManager, spot,
                    towerOptions.TowerHealth, activator.Owner);
                if (modelManager.AddTower(tower))
                {
                    timeToUse = AdjustedTimeToUse(activator);
                    audioManager.PlaySoundControlled(OptionManager.GetInstance().Abilities[Name].SoundName[faction],
                        activator.Position);
                }
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            Activate(activator, modelManager);
        }
    }
}
