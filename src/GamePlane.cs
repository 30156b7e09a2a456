/*
 * Renders the ground as one textured quad. Initialize builds four vertices at the map corners from
 * the scene options, plus six indices that form two triangles. LoadContent fetches the terrain
 * texture, and Draw renders the quad through a BasicEffect using the camera's view and projection.
 * Initialize and LoadContent must both run before Draw, because Draw uses the effect, vertex,
 * index and texture fields that they fill.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons {
  class GamePlane {

    /// <summary>
    /// Corner constants serve both as slots in the vertices array and as values in the index list.
    /// </summary>
    const short TOP_LEFT = 0;
    const short TOP_RIGHT = 1;
    const short BOTTOM_RIGHT = 2;
    const short BOTTOM_LEFT = 3;

    private GraphicsDevice graphics;
    private BasicEffect effect;
    private VertexPositionNormalTexture[] vertices;
    private Texture2D texture;

    private short[] indices;

    public GamePlane(GraphicsDevice graphics) {
      this.graphics = graphics;
    }

    public void Initialize(bool flipTexture) {
      effect = new BasicEffect(graphics);
      SetUpVertices(flipTexture);
      SetUpIndices();
    }

    public void LoadContent() {
      texture = AssetManager.GetTexture("terrain");
    }

    public void Draw(Camera camera) {
      graphics.BlendState = BlendState.Opaque;
      // Depth testing and writing are off, so the plane never hides anything drawn after it.
      graphics.DepthStencilState = DepthStencilState.None;

      effect.View = camera.View;
      effect.Projection = camera.Projection;
      effect.TextureEnabled = true;
      effect.Texture = texture;
      effect.CurrentTechnique.Passes[0].Apply();
      // Four vertices and two triangles, built from the six indices.
      graphics.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList, vertices, 0, 4, indices, 0, 2);
    }

    private void SetUpVertices(bool flipTexture) {

      SceneOptions sceneOpts = OptionManager.GetInstance().Scene;

      vertices = new VertexPositionNormalTexture[4];
      // Flipping inverts both U and V, rotating the texture 180 degrees: top-left gets (1,1)
      // instead of (0,0).
      if (flipTexture) {
        vertices[TOP_LEFT] = new VertexPositionNormalTexture(sceneOpts.MapTopLeftCorner, Vector3.Up, new Vector2(1, 1));
        vertices[TOP_RIGHT] = new VertexPositionNormalTexture(sceneOpts.MapTopRightCorner, Vector3.Up, new Vector2(0, 1));
        vertices[BOTTOM_RIGHT] = new VertexPositionNormalTexture(sceneOpts.MapBottomRightCorner, Vector3.Up, new Vector2(0, 0));
        vertices[BOTTOM_LEFT] = new VertexPositionNormalTexture(sceneOpts.MapBottomLeftCorner, Vector3.Up, new Vector2(1, 0));
      } else if (!flipTexture) {
        vertices[TOP_LEFT] = new VertexPositionNormalTexture(sceneOpts.MapTopLeftCorner, Vector3.Up, new Vector2(0, 0));
        vertices[TOP_RIGHT] = new VertexPositionNormalTexture(sceneOpts.MapTopRightCorner, Vector3.Up, new Vector2(1, 0));
        vertices[BOTTOM_RIGHT] = new VertexPositionNormalTexture(sceneOpts.MapBottomRightCorner, Vector3.Up, new Vector2(1, 1));
        vertices[BOTTOM_LEFT] = new VertexPositionNormalTexture(sceneOpts.MapBottomLeftCorner, Vector3.Up, new Vector2(0, 1));
      }
    }

    private void SetUpIndices() {
      indices = new short[6];
      // Both triangles share the top-left to bottom-right diagonal: TL-BR-BL, then TL-TR-BR.
      indices[0] = TOP_LEFT;
      indices[1] = BOTTOM_RIGHT;
      indices[2] = BOTTOM_LEFT;
      indices[3] = TOP_LEFT;
      indices[4] = TOP_RIGHT;
      indices[5] = BOTTOM_RIGHT;
    }
  }
}
