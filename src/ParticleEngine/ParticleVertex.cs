/*
 * Defines the per-vertex layout for particles, pairing the C# fields with a VertexDeclaration so
 * the graphics device can read them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;


namespace PoniesVsDragons.ParticleEngine
{
    /// <summary>
    /// Custom vertex structure for drawing particles.
    /// </summary>
    internal struct ParticleVertex
    {
        /// <summary>
        /// This is the sum of the field sizes: Short2 is 4, the two Vector3 fields are 12 each,
        /// Color is 4 and float is 4, giving 36. It must match the last element's offset of 32 plus
        /// 4.
        /// </summary>
        public const int SizeInBytes = 36;

        public Short2 Corner;
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// Offsets follow field order, so reordering or resizing a field needs matching changes
        /// here; Corner and Position share Position usage with indices 0 and 1.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration =
            new VertexDeclaration(new VertexElement(0, VertexElementFormat.Short2,
                                                    VertexElementUsage.Position, 0),
                                  new VertexElement(4, VertexElementFormat.Vector3,
                                                    VertexElementUsage.Position, 1),
                                  new VertexElement(16, VertexElementFormat.Vector3,
                                                    VertexElementUsage.Normal, 0),
                                  new VertexElement(28, VertexElementFormat.Color,
                                                    VertexElementUsage.Color, 0),
                                  new VertexElement(32, VertexElementFormat.Single,
                                                    VertexElementUsage.TextureCoordinate, 0));
    }
}
