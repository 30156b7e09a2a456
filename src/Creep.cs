/*
 * A Creep is a unit owned by a Hero, and the owner's faction picks its abilities, death sound and
 * scale. The constructor then appends any upgrade abilities registered for that faction and the
 * Creep type. Die plays a blood effect and tries Explode before the base death handling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.Abilities;
using System.Collections.Generic;
using System.Linq;

namespace PoniesVsDragons
{
    class Creep : UnitModel
    {
        public Creep(Model model, ModelManager modelManager, Vector3 position, int health, float maxSpeed, Hero owner)
            : base(model, modelManager, position, health, maxSpeed, owner, 0)
        {
            if (owner.Faction == Faction.PONY)
            {
                abilities = new Dictionary<string, Ability>() { { "Creep Attack", new CreepAttack() } };
                deathSound = "pony_creep_death";
            }
            else if (owner.Faction == Faction.DRAGON)
            {
                abilities = new Dictionary<string, Ability>() { { "Creep Attack", new CreepAttack() } };
                deathSound = "dragon_creep_death";

            }
            // Any faction other than PONY, including DRAGON, gets scale 60; pony creeps get 40.
            if (owner.Faction == Faction.PONY)
            {
                Scale = 40;
            }
            else
            {
                Scale = 60;
            }
            // ToList materializes the upgrade abilities so that ForEach can add each one through
            // AddAbility.
            UpgradeManager.GetInstance().GetUpgradeAbilities(owner.Faction, typeof(Creep)).ToList().ForEach(s => AddAbility(s));
        }

        public override void Die(GameTime gameTime)
        {
            modelManager.ParticleManager.AddParticleEffects("bloodsplatter", Position + new Vector3(0, 50, 0), Facing, 0, TimeSpan.FromSeconds(.25));
            // Explode is tried before base.Die, with the creep itself as the user.
            if (CanUseAbility("Explode"))
            {
                UseAbility(this, new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.ABILITY, "Explode"));
            }
            base.Die(gameTime);
        }
    }
}
