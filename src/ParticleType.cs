/*
 * Lists three particle kinds: FIRE, SMOKE and LAZERZ.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    public enum ParticleType { FIRE, SMOKE, LAZERZ }
}
