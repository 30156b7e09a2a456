/*
 * Declares what an entity exposes: model, position, facing, scale, speed limit, bounding sphere
 * and collision meshes, plus drawing through a Camera.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    interface IEntity
    {
        Model Model { get; set; }
        Vector3 Position { get; set; }
        float Facing { get; set; }
        float Scale { get; set; }
        float MaxSpeed { get; }
        BoundingSphere BoundingVolume { get; }
        ModelMeshCollection CollisionMeshes { get; }

        void Draw(Camera camera);
    }
}
