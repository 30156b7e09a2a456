using Microsoft.Xna.Framework;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace PoniesVsDragons.CollisionDetection
{
    static class CollisionDetector
    {
        static Dictionary<string, bool> ignoreMeshes = new Dictionary<string, bool>()
        { //Do not collide with these meshes.
            {"leftWing",true},
            {"rightWing",true},
            {"tail",true},
            {"tree",true}
        };
        static ConcurrentDictionary<ModelMesh, BoundingBox> boundingBoxCache = new ConcurrentDictionary<ModelMesh, BoundingBox>();
        //Rough collision test. Checks bounding spheres only.
        public static bool IsColliding(IEntity model, List<IEntity> colliders)
        {
            if (GetColliding(model, colliders) == null)
                return false;
            return true;
        }
        //Rough collision test. Checks bounding spheres only.
        public static IEntity GetColliding(IEntity model, List<IEntity> colliders)
        {
            Microsoft.Xna.Framework.BoundingSphere modelSphere = model.BoundingVolume;
            foreach (IEntity model2 in colliders)
            {
                if (modelSphere.Intersects(model2.BoundingVolume))
                {
                    return model2;
                }
            }
            return null;
        }
        //Precise collision test. This only checks whether any part of model overlaps any parts of collidables.
        public static bool SlowIsColliding(IEntity collidable, IEnumerable<IEntity> collidables)
        {
            BoundingSphere collidableSphere = collidable.BoundingVolume;
            foreach (IEntity entity in collidables)
            {
                //use rough collision test first!
                if (collidableSphere.Intersects(entity.BoundingVolume))
                    //use precise one afterward, as the rough one IS faster!
                    if (SlowIsColliding(collidable, entity))
                        return true;
            }
            return false;
        }

        //Precise collision test. This will return the first collidable that model overlaps with.
        public static IEntity SlowGetColliding(IEntity collidable, IEnumerable<IEntity> collidables)
        {
            BoundingSphere modelSphere = collidable.BoundingVolume;
            return collidables.FirstOrDefault(c => modelSphere.Intersects(c.BoundingVolume) && SlowIsColliding(collidable, c));
        }
        //Tries to push all models colliding with collidable away from it. Any models that move are pushed along their normals exactly once.
        //These pushes are determined by whole meshes colliding with one another - NOT precise polygon-by-polygon collisions - because that fails
        //to take into account stationary models. If multiple models are colliding with a single model, no guarantee is made that the single model
        //will be pushed away from them.
        public static void PushFromCollider(IEntity collidable, IEnumerable<IEntity> collidables)
        {
            BoundingSphere modelSphere = collidable.BoundingVolume;
            foreach (IEntity entity in collidables)
            {
                //use rough one first!...
                if (modelSphere.Intersects(entity.BoundingVolume))
                    //for collision detection (faster cause rough), then precise one second (for accuracy)
                    if (SlowIsColliding(collidable, entity))
                    {
                        Vector3 vec = entity.Position - collidable.Position;
                        vec.Y = 0;
                        vec.Normalize();
                        vec = vec * 1.1f * entity.MaxSpeed;
                        entity.Position += vec;
                    }
            }
        }
        //Tries to push model out of any collidables it overlaps with. If multiple models are colliding with a single model,
        //no guarantee is made that the single model will be pushed away from them. If possible, it will be pushed a great deal.
        public static void PushFromColliders(IEntity collidable, IEnumerable<IEntity> collidables)
        {
            BoundingSphere modelSphere = collidable.BoundingVolume;
            foreach (IEntity entity in collidables)
            {
                //rough one first!...
                if (modelSphere.Intersects(entity.BoundingVolume))
                    //for collision detection (faster cause rough), then precise one second
                    if (SlowIsColliding(collidable, entity))
                    {
                        Vector3 vec = collidable.Position - entity.Position;
                        vec.Y = 0;
                        vec.Normalize();
                        vec = vec * 1.1f * collidable.MaxSpeed;
                        collidable.Position += vec;
                    }
            }
        }

        #region Meh? (but it actually works beautifully)

        public static bool SlowIsColliding(IEntity collidable1, IEntity collidable2)
        {
            foreach (ModelMesh mesh1 in collidable1.CollisionMeshes)
            {

                if (!ignoreMeshes.ContainsKey(mesh1.Name))
                {
                    BoundingOrientedBox meshBox = BoundingOrientedBox.CreateFromBoundingBox(GetMeshBox(mesh1));
                    meshBox = meshBox.Transform(collidable1.Scale, Quaternion.CreateFromAxisAngle(Vector3.Up, collidable1.Facing), collidable1.Position);
                    foreach (ModelMesh mesh2 in collidable2.CollisionMeshes)
                    {

                        if (!ignoreMeshes.ContainsKey(mesh2.Name))
                        {
                            BoundingOrientedBox meshBox2 = BoundingOrientedBox.CreateFromBoundingBox(GetMeshBox(mesh2));
                            meshBox2 = meshBox2.Transform(collidable2.Scale, Quaternion.CreateFromAxisAngle(Vector3.Up, collidable2.Facing), collidable2.Position);
                            if (meshBox.Intersects(ref meshBox2))
                                return true;
                        }
                    }
                }

            }
            return false;
        }

        public static bool SlowIsColliding(Ray ray, IEntity collidable)
        {
            foreach (ModelMesh mesh1 in collidable.CollisionMeshes)
            {
                if (!ignoreMeshes.ContainsKey(mesh1.Name))
                {
                    BoundingSphere meshSphere = mesh1.BoundingSphere;
                    meshSphere = meshSphere.Transform(Matrix.CreateScale(collidable.Scale) * Matrix.CreateRotationY(collidable.Facing) * Matrix.CreateTranslation(collidable.Position));
                    if (meshSphere.Intersects(ray).HasValue)
                        return true;
                }
            }
            return false;
        }

        private static BoundingBox GetMeshBox(ModelMesh mesh)
        {
            BoundingBox box;
            if (boundingBoxCache.TryGetValue(mesh, out box))
                return box;
            Vector3 boxMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 boxMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var meshTag = (mesh.Tag as Dictionary<string, object>);
            List<Vector3> vertices = meshTag["Vertices"] as List<Vector3>;
            foreach (Vector3 vertex in vertices)
            {
                boxMin = Vector3.Min(vertex, boxMin);
                boxMax = Vector3.Max(vertex, boxMax);
            }
            box = new BoundingBox(boxMin, boxMax);
            boundingBoxCache[mesh] = box;
            return box;
        }
        #endregion
    }
}
