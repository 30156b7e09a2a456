/*
 * Morale boosts every creep owned by the activator's owner, using the "morale" entry from
 * OptionManager. It acts only when timeToUse is zero or less, and then resets timeToUse to the
 * full Cooldown.
 */
using System;
using Microsoft.Xna.Framework;
using PoniesVsDragons.Abilities;
using System.Linq;

namespace PoniesVsDragons.Abilities {
    class Morale : Ability {

        public Morale()
            : base() {
            timeToUse = System.TimeSpan.Zero;
        }

        public override string Name {
            get { return "morale"; }
        }

        public override System.TimeSpan Cooldown {
            get { return TimeSpan.FromSeconds(OptionManager.GetInstance().Abilities[Name].Cooldown); }
        }

        public override System.TimeSpan TimeToUse { get { return timeToUse; } }

        public override string SpriteName {
            get { return OptionManager.GetInstance().Abilities[Name].SpriteName; }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager) {
            // The entry is looked up on every call, before the cooldown check.
            AbilityInfo info = OptionManager.GetInstance().Abilities[Name];
            if (timeToUse <= System.TimeSpan.Zero) {
                // This uses the plain Cooldown rather than AdjustedTimeToUse.
                timeToUse = Cooldown;
                // Only creeps are affected, matched by comparing owners with ==.
                foreach (Creep c in modelManager.Creeps.Where(c => c.Owner == activator.Owner)) {
                    foreach (Ability ability in c.Abilities.Values) {
                        // Each creep gets one modifier per ability, each tied to that ability's
                        // name; a creep with three abilities gets three. Each modifier carries
                        // Modifiers[0].Value and lasts info.Cooldown seconds, the same span as the
                        // cooldown.
                        c.AddModifier(new AbilityDamageModifier(c,
                            TimeSpan.FromSeconds(info.Cooldown),
                            info.Modifiers[0].Value,
                            ability.Name,
                            false));
                    }
                }
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager) {
            Activate(activator, modelManager);
        }
    }
}
