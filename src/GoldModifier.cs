/*
 * Adds a gold amount to a Hero unit when the modifier is added, taking the amount either directly
 * or from a ModifierInfo's Value.
 */
using System;
using Microsoft.Xna.Framework;


namespace PoniesVsDragons
{
    class GoldModifier : UnitModifier
    {
        private float goldDelta;
        public GoldModifier(UnitModel unit, float goldDelta)
            : base(unit, TimeSpan.Zero, false)
        {
            this.goldDelta = goldDelta;
        }
        
        public GoldModifier(UnitModel unit, ModifierInfo info)
            : base(unit, TimeSpan.Zero, false)
        {
            this.goldDelta = info.Value;
        }

        protected override void OnAdd()
        {
            base.OnAdd();
            // Units other than Hero are left unchanged, and a negative delta lowers the hero's
            // gold.
            if (unit is Hero)
            {
                ((Hero)unit).Gold += goldDelta;
            }
        }
    }
}
