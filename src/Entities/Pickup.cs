/*
 * Models a collectible pickup that carries a type and a value. Each time its Modifiers are read,
 * it builds a single modifier that matches the type. Dying marks the pickup as expired before the
 * base model's death handling runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.CollisionDetection;

namespace PoniesVsDragons.Entities
{
    class Pickup : BasicModel
    {
        private float value;
        private PickupType pickupType;
        private bool expired;

        public Pickup(Model model, ModelManager modelManager, 
            Vector3 position, float maxSpeed, PickupType pickupType, float value) :
            base(model, modelManager, position, maxSpeed)
        {
            this.pickupType = pickupType;
            this.value = value;
        }

        #region Public Properties
        public bool Expired
        {
            get { return this.expired; }
            set { this.expired = value; }
        }
        
        public List<ModifierInfo> Modifiers{
            get {
                // These defaults hold for Gold and Health: no duration and no tag. A type that
                // none of the cases handle yields an empty modifier name.
                string modName="";
                string tag="";
                float duration = 0.0f;
                switch (pickupType)
                {
                    case PickupType.Attack:
                        modName = "AbilityDamage";
                        tag = "hero attack";
                        // Only the attack pickup is timed and tagged, and its duration comes from
                        // the options.
                        duration = OptionManager.GetInstance().Pickups.AttackDuration;
                        break;
                    case PickupType.Gold:
                        modName = "Gold";
                        break;
                    case PickupType.Health:
                        modName = "Heal";
                        break;
                }

                // A fresh one-element list is built on each read. The pickup's value is passed as
                // the modifier's amount.
                return new List<ModifierInfo>() { new ModifierInfo(modName, duration, this.value, false, tag) };
            }

        
        }
        #endregion
        #region Public Methods

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Die(GameTime gameTime)
        {
            // The flag is set before the base death logic runs.
            this.expired = true;
            base.Die(gameTime);
        }

        #endregion
    }
}
