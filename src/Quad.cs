using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Run
{
    /// <summary>
    /// A textured four-vertex quad: upper left, upper right, lower left, lower right, drawn as the
    /// two triangles in Indexes.
    /// </summary>
    public class Quad
    {
        public Vector3 Origin;
        public Vector3 Normal;
        public Vector3 Up;

        public VertexPositionNormalTexture[] Vertices = new VertexPositionNormalTexture[4];
        public int[] Indexes = new int[6] { 0, 1, 2, 2, 1, 3 };

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            Origin = origin;
            Normal = normal;
            Up = up;

            update(width, height);
        }

        /// <summary>
        /// Lays out a width by height rectangle centred on Origin, facing Normal, with Up as its
        /// top.
        /// </summary>
        public void update(float width, float height)
        {
            Vector3 left = Vector3.Cross(Normal, Up) * (width / 2);
            Vector3 up = Up * (height / 2);

            update(up + left, up - left, left - up, -up - left, false);
        }

        /// <summary>
        /// Takes the four corners relative to Origin. With tileTexture the texture keeps the scale
        /// of a 10 by 10 tile face, so a wall taller on one side (beside a ramp) repeats it rather
        /// than stretching it; otherwise it is stretched once over the quad.
        /// </summary>
        public void update(Vector3 upperLeft, Vector3 upperRight, Vector3 lowerLeft, Vector3 lowerRight, bool tileTexture)
        {
            Vector3[] corners = { upperLeft, upperRight, lowerLeft, lowerRight };
            Vector2[] textureCoordinates = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            Vector3 left = Vector3.Cross(Normal, Up);

            for (int i = 0; i < 4; i++)
            {
                if (tileTexture)
                {
                    textureCoordinates[i] = new Vector2(0.5f - Vector3.Dot(corners[i], left) / 10, 0.5f - Vector3.Dot(corners[i], Up) / 10);
                }

                Vertices[i] = new VertexPositionNormalTexture(Origin + corners[i], Normal, textureCoordinates[i]);
            }
        }
    }
}
