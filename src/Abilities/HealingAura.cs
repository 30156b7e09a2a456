/*
 * Implements a cooldown-gated area heal. When the ability is off cooldown, activation restarts the
 * countdown kept in the base timeToUse and gives each same-owner hero within the configured range
 * a health-over-time modifier. The cooldown, sprite name, range and heal value are all read from
 * the options entry keyed by this ability's name.
 */
using System;

namespace PoniesVsDragons.Abilities {
    class HealingAura : Ability {

        public HealingAura() {
            // Starting at zero lets the first Activate fire at once.
            base.timeToUse = TimeSpan.Zero;
        }

        public override string Name {
            get {
                return "healing aura";
            }
        }

        public override TimeSpan Cooldown {
            get {
                // Read again from the options on every access, in seconds.
                return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[this.Name].Cooldown);
            }
        }

        public override TimeSpan TimeToUse {
            get {
                return base.timeToUse;
            }
        }

        public override string SpriteName {
            get {
                return OptionManager.GetInstance().Abilities[this.Name].SpriteName;
            }
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime) {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager) {
            AbilityInfo abilityInfo = PoniesVsDragons.OptionManager.GetInstance().Abilities[this.Name];
            // Base Update clamps timeToUse at zero, so reaching zero means ready.
            if (base.timeToUse <= TimeSpan.Zero) { //We're off cooldown!
                base.timeToUse = this.Cooldown;
                foreach (Hero hero in modelManager.Heroes) {
                    if (hero.Owner == activator.Owner && (hero.Position - activator.Position).Length() < abilityInfo.Range) {
                        // The modifier is given a duration of the same number of seconds as the
                        // cooldown, and the heal value from the first configured modifier entry.
                        hero.AddModifier(new OvertimeHealthModifier(hero, TimeSpan.FromSeconds(abilityInfo.Cooldown), abilityInfo.Modifiers[0].Value, false));
                    }
                }
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager) {
            // The target is ignored; the aura always centres on the activator.
            this.Activate(activator, modelManager);
        }
    }
}
