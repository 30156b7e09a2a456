using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace PoniesVsDragons.ContentPipeline
{
    /// <summary>
    /// Builds a model as the default processor does and stores each mesh's vertex positions, in model
    /// space, in the mesh's Tag under "Vertices": CollisionDetector builds its oriented boxes from them.
    /// </summary>
    [ContentProcessor(DisplayName = "Model - Collision Vertices")]
    public class CollisionModelProcessor : ModelProcessor
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            ModelContent model = base.Process(input, context);
            foreach (ModelMeshContent mesh in model.Meshes)
            {
                List<Vector3> vertices = new List<Vector3>();
                foreach (Vector3 position in mesh.SourceMesh.Positions)
                {
                    vertices.Add(Vector3.Transform(position, mesh.SourceMesh.AbsoluteTransform));
                }
                mesh.Tag = new Dictionary<string, object> { { "Vertices", vertices } };
            }
            return model;
        }
    }
}
