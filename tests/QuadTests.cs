/*
 * Checks the geometry that Quad builds. A tile top built from an origin, a normal, an up
 * direction, a width and a height is checked for its corner positions, its texture coordinates and
 * its triangle winding. A wall reshaped by update is checked to show that its texture is extended
 * on the taller side rather than stretched.
 */
using Microsoft.Xna.Framework;
using Run;
using Xunit;

namespace Run.Tests
{
    public class QuadTests
    {
        /// <summary>
        /// Takes the cross product of the triangle's two edges from its first index. Its dot
        /// product with the normal is negative when the triangle runs clockwise as seen from the
        /// normal's side.
        /// </summary>
        static Vector3 Winding(Quad quad, int triangle)
        {
            Vector3 a = quad.Vertices[quad.Indexes[triangle * 3]].Position;
            Vector3 b = quad.Vertices[quad.Indexes[triangle * 3 + 1]].Position;
            Vector3 c = quad.Vertices[quad.Indexes[triangle * 3 + 2]].Position;
            return Vector3.Cross(b - a, c - a);
        }

        [Fact]
        public void ATileTopIsCentredOnItsOriginAndDrawnClockwiseTowardsItsNormal()
        {
            // With the origin (10, 5, -40) and a size of 10 by 10, the corners sit 5 either way on
            // X and Z. That gives (5, 5, -45) for vertex 0 and (15, 5, -35) for vertex 3, with UV
            // (1, 1) on the last vertex.
            Quad top = new Quad(new Vector3(10, 5, -40), Vector3.Up, new Vector3(0, 0, -1), 10, 10);

            Assert.Equal(new Vector3(5, 5, -45), top.Vertices[0].Position);
            Assert.Equal(new Vector3(15, 5, -35), top.Vertices[3].Position);
            Assert.Equal(new Vector2(1, 1), top.Vertices[3].TextureCoordinate);
            // XNA culls counter-clockwise triangles, so seen from the normal's side they must run
            // clockwise.
            Assert.True(Vector3.Dot(Winding(top, 0), Vector3.Up) < 0);
            Assert.True(Vector3.Dot(Winding(top, 1), Vector3.Up) < 0);
        }

        [Fact]
        public void ARampWallKeepsTheTextureScaleOnItsTallerEnd()
        {
            Quad wall = new Quad(Vector3.Zero, Vector3.Left, Vector3.Up, 1, 1);

            // Corner 0 stands 4 units above the other top corner, over a height of 10. Its V
            // becomes -0.4, so the texture keeps its scale and repeats upward instead of
            // stretching.
            wall.update(new Vector3(0, 9, -5), new Vector3(0, 5, 5), new Vector3(0, -5, -5), new Vector3(0, -5, 5), true);
            Assert.Equal(new Vector3(0, 9, -5), wall.Vertices[0].Position);
            Assert.Equal(0, wall.Vertices[0].TextureCoordinate.X, 3);
            Assert.Equal(-0.4, wall.Vertices[0].TextureCoordinate.Y, 3);
            Assert.Equal(new Vector2(1, 0), wall.Vertices[1].TextureCoordinate);
        }
    }
}
