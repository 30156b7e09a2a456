/*
 * Implements a healing ability that applies its configured modifiers to nearby units of the
 * activator's owner. An activation is skipped while timeToUse is still positive. On a successful
 * activation it plays faction-keyed sound and taunt clips, applies the modifiers to in-range
 * heroes, creeps and towers, and spawns a particle effect. All tuning (cooldown, sprite,
 * modifiers, range and sound names) is read from the OptionManager entry keyed by Name each time
 * it is used. The targeted Activate overload ignores its target and calls the untargeted one.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
#endregion

namespace PoniesVsDragons.Abilities
{
    internal class GroupHeal : Ability
    {
        AudioManager audioManager;

        public override string Name
        {
            get { return "group heal"; }
        }

        public override TimeSpan Cooldown
        {
            // Read from the options on every access, so a changed options entry changes the
            // cooldown without recreating the ability.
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

        public GroupHeal()
        {
            // Starting at zero lets the first Activate call pass the readiness check.
            timeToUse = TimeSpan.Zero;
            audioManager = AudioManager.GetInstance();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Activate(UnitModel activator, ModelManager modelManager)
        {
            AbilityInfo info = OptionManager.GetInstance().Abilities[Name];
            List<ModifierInfo> modifiers = info.Modifiers;

            // This is an exact type check, so only the Hero type itself gets the bonus and a
            // subclass of Hero would not.
            if (activator.GetType() == typeof(Hero))
            {
                // Builds a new list instead of editing info.Modifiers, so the shared options entry
                // keeps its base values. For example, a Heal of 20 with a bonus of 5 applies 25,
                // and other modifier types pass through unchanged.
                modifiers = info.Modifiers.Select(m => m.Type != "Heal" ? m : new ModifierInfo(m.Type, m.Duration,
                    m.Value + (activator as Hero).AdditionalGroupHealHealth, m.Persistent, m.Tag)).ToList();
            }
            // Activation does nothing while timeToUse is positive; setting it from
            // AdjustedTimeToUse starts the countdown again.
            if (timeToUse <= TimeSpan.Zero)
            {
                timeToUse = AdjustedTimeToUse(activator);
                // The sound and taunt dictionaries are keyed by the lower-cased faction name.
                audioManager.PlaySoundControlled(info.SoundName[activator.Owner.Faction.ToString().ToLower()], activator.Position);
                audioManager.PlaySoundControlled(info.TauntName[activator.Owner.Faction.ToString().ToLower()], activator.Position);

                foreach (Hero h in modelManager.Heroes)
                {
                    if (h.Owner == activator.Owner)
                    {
                        Vector3 distance = h.Position - activator.Position;
                        // The comparison is strict, so a unit exactly at Range is left out. The
                        // activator is at distance zero, so it is included if it appears in these
                        // lists.
                        if (distance.Length() < info.Range)
                            h.AddModifiers(modifiers);
                    }
                }

                foreach (Creep c in modelManager.Creeps)
                {
                    if (c.Owner == activator.Owner)
                    {
                        Vector3 distance = c.Position - activator.Position;
                        if (distance.Length() < info.Range)
                        {
                            c.AddModifiers(modifiers);
                        }
                    }
                }
                foreach (Tower t in modelManager.Towers)
                {
                    if (t.Owner == activator.Owner)
                    {
                        Vector3 distance = t.Position - activator.Position;
                        if (distance.Length() < info.Range)
                        {
                            t.AddModifiers(modifiers);
                        }
                    }
                }

                // Raises the effect 50 units along Y above the activator.
                Vector3 offset = new Vector3(0, 50, 0);
                modelManager.ParticleManager.AddParticleEffects("groupheal", activator.Position + offset, activator.Facing, 0, TimeSpan.FromSeconds(1));
            }
        }

        public override void Activate(UnitModel activator, UnitModel target, ModelManager modelManager)
        {
            this.Activate(activator, modelManager);
        }
    }
}
