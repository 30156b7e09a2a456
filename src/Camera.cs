using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons
{
    internal class Camera
    {
        // graphicsDevice
        private GraphicsDevice graphics;

        // camera position and target
        private Vector3 position, target;

        // field of view angle in degrees
        private float fieldOfView;

        // camera matrices
        private Matrix view, projection;

        /// <summary>
        /// Camera constructor, which initializes fields
        /// </summary>
        /// <param name="graphics">a graphicsDevice to compute the projection matrix</param>
        public Camera(GraphicsDevice graphics)
        {
            position = new Vector3(100, 100, 0);
            target = new Vector3(0, 0, 0);
            fieldOfView = 60;
            this.graphics = graphics;

            RebuildMatrices();
        }

        private void RebuildMatrices()
        {
            // rebuild the view matrix    
            view = Matrix.CreateLookAt(position, target, Vector3.Up);

            // rebuild the projection matrix
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians( fieldOfView ),
                graphics.Viewport.AspectRatio, 5f, 10000f);
        }

        public Vector3 Position
        {
            set
            {
                position = value;
                RebuildMatrices();
            }
            get { return position; }
        }

        public Vector3 Target
        {
            set
            {
                target = value;
                RebuildMatrices();
            }
            get { return target; }
        }

        // view and projection properties
        public Matrix View { get { return view; } }
        public Matrix Projection { get { return projection; } }
    }
}
