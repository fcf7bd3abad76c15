/*
 * Builds and draws a five-lane track course from an embedded text resource. The constructor calls
 * LoadMap, which reads the theme, three trophy times, the tile grid and the checkpoint rows, and
 * then sets up the two effects. Each frame, Update moves every tile and keeps only those in a
 * depth window. For those, it rebuilds per-kind quad lists: tops, shadows, and dirt or ice walls
 * wherever a side is open. It then flattens the lists into vertex and index arrays, which Draw
 * renders one texture group at a time. The fixed-size arrays are shared state that Update fills
 * and Draw reads, and Unload drops them all.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Globalization;
using System.Reflection;

namespace Run
{
    /// <summary>
    /// Stores information and generates drawables for a course.
    /// </summary>
    public class Course
    {
        /// <summary>
        /// Indexed [lane, row]: the first dimension is always 5 lanes and the second holds one
        /// entry per non-divider line of the course file.
        /// </summary>
        public BaseTile[,] Tiles;

        /// <summary>
        /// Pooled quads, one array per tile kind, rebuilt in place each frame. The number of
        /// visible quads of a kind must stay within the array length (600, or 1000 for the wall
        /// quads in dirtQuads), or Update throws IndexOutOfRangeException.
        /// </summary>
        public Quad[] standardQuads = new Quad[600];
        public Quad[] boostQuads = new Quad[600];
        public Quad[] dirtQuads = new Quad[1000];
        public Quad[] rampQuads = new Quad[600];
        public Quad[] iceQuads = new Quad[600];
        public Quad[] slowQuads = new Quad[600];
        public Quad[] reverseQuads = new Quad[600];
        public Quad[] shadowQuads = new Quad[600];

        public VertexDeclaration quadVertexDecl;

        /// <summary>
        /// Each group gets 4 vertices and 6 indexes per quad, rebuilt by Update and read by Draw.
        /// Only the first 4×count and 6×count entries are current; entries past them keep older
        /// data.
        /// </summary>
        public VertexPositionNormalTexture[] standardVertices = new VertexPositionNormalTexture[6000];
        public int[] standardIndexes = new int[10000];

        public VertexPositionNormalTexture[] dirtVertices = new VertexPositionNormalTexture[6000];
        public int[] dirtIndexes = new int[10000];

        public VertexPositionNormalTexture[] boostVertices = new VertexPositionNormalTexture[6000];
        public int[] boostIndexes = new int[10000];

        public VertexPositionNormalTexture[] rampVertices = new VertexPositionNormalTexture[6000];
        public int[] rampIndexes = new int[10000];

        public VertexPositionNormalTexture[] iceVertices = new VertexPositionNormalTexture[6000];
        public int[] iceIndexes = new int[10000];

        public VertexPositionNormalTexture[] slowVertices = new VertexPositionNormalTexture[6000];
        public int[] slowIndexes = new int[10000];

        public VertexPositionNormalTexture[] reverseVertices = new VertexPositionNormalTexture[6000];
        public int[] reverseIndexes = new int[10000];

        public VertexPositionNormalTexture[] shadowVertices = new VertexPositionNormalTexture[6000];
        public int[] shadowIndexes = new int[10000];

        private int vcounter;
        private int icounter;
        /// <summary>
        /// Per-frame quad counts by slot: 0 dirt walls, 1 standard, 2 ramp, 3 boost, 4 ice (tops
        /// and walls), 5 reverse, 6 slow, 7 shadow. Draw uses the same slots to size its draw
        /// calls.
        /// </summary>
        private int[] instanceNums = new int[8];

        /// <summary>
        /// quadEffect draws every group except ice and has no lighting enabled. iceEffect adds
        /// default lighting.
        /// </summary>
        public BasicEffect quadEffect;
        public BasicEffect iceEffect;

        /// <summary>
        /// Row indexes at which a divider line appeared, in file order; stays empty if the course
        /// has no dividers.
        /// </summary>
        public int[] checkPoints = new int[0];

        public int courseNum;

        /// <summary>
        /// Read from the first line of the course file and used as an index into
        /// GameContent.gameThemes to pick textures.
        /// </summary>
        public int themeNum;

        /// <summary>
        /// Three values parsed from lines two to four of the course file.
        /// </summary>
        public double[] trophyTimes = new double[3];

        /// <summary>
        /// Tiles are turned into quads only while their DrawPosition.Z is between -DrawDepth and
        /// 20; the constructor overwrites the default based on player count.
        /// </summary>
        private int DrawDepth = 400;

        /// <summary>
        /// Left at Vector3.Zero until tile [2, 5] has been inside the draw window; after that it
        /// keeps the last value Update set, even once that tile leaves view.
        /// </summary>
        public Vector3 finishLinePosition = Vector3.Zero;

        /// <summary>
        /// Absolute bone transforms of the finish-line model, copied once at construction and used
        /// for every finish-line draw.
        /// </summary>
        private Matrix[] FLtransforms;

        /// <summary>
        /// Construction needs GameContent.finishLine loaded, and GameManager.View and Projection
        /// already set. Matrix is a struct, so each effect keeps the values from this moment.
        /// </summary>
        public Course(int mapNum, GraphicsDevice graphicsDevice)
        {
            // Runs before anything else, so a broken course file throws InvalidDataException
            // before any graphics objects are made.
            LoadMap(mapNum);
            courseNum = mapNum;
            quadEffect = new BasicEffect(graphicsDevice);
            quadEffect.World = Matrix.Identity;
            quadEffect.View = GameManager.View;
            quadEffect.Projection = GameManager.Projection;
            quadEffect.TextureEnabled = true;
            iceEffect = new BasicEffect(graphicsDevice);
            iceEffect.World = Matrix.Identity;
            iceEffect.View = GameManager.View;
            iceEffect.Projection = GameManager.Projection;
            iceEffect.TextureEnabled = true;
            // Points the main light straight down (-Y), so upward-facing ice tops get the
            // strongest light.
            iceEffect.EnableDefaultLighting();
            iceEffect.DirectionalLight0.Direction = new Vector3(0, -1, 0);

            // Fills the pools with placeholder quads so that Update can set fields on any slot
            // without allocating.
            for (int i = 0; i < 600; i++)
            {
                standardQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
                boostQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
                rampQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
                iceQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
                slowQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
                reverseQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
                shadowQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
            }
            for (int i = 0; i < 1000; i++)
            {
                dirtQuads[i] = new Quad(Vector3.Zero, Vector3.Zero, Vector3.Zero, 1, 1);
            }

            // Fewer players see farther. For example, 1 player gives 550 − 50 = 500 units and 4
            // players give 550 − 200 = 350.
            DrawDepth = 550 - (50 * GameManager.CountActivePlayers());

            // The array size must match the model's bone count for CopyAbsoluteBoneTransformsTo.
            FLtransforms = new Matrix[GameContent.finishLine.Bones.Count];
            GameContent.finishLine.CopyAbsoluteBoneTransformsTo(FLtransforms);
        }

		/**
		 * Clears out resource arrays etc when root Game1 unloaded so they won't
		 * be hanging around chewing up memory.
		 */
		public void Unload()
		{
            // Update and Draw dereference these fields, so neither may be called after Unload. A
            // second Unload call would throw on the already-null effects.
            Tiles = null;
            
            standardVertices = null;
            standardIndexes = null;
            standardQuads = null;

            boostVertices = null;
            boostIndexes = null;
            boostQuads = null;

            dirtVertices = null;
            dirtIndexes = null;
            dirtQuads = null;

            rampVertices = null;
            rampIndexes = null;
            rampQuads = null;

            iceVertices = null;
            iceIndexes = null;
            iceQuads = null;

            slowVertices = null;
            slowIndexes = null;
            slowQuads = null;

            reverseIndexes = null;
            reverseVertices = null;
            reverseQuads = null;

            shadowIndexes = null;
            shadowVertices = null;
            shadowQuads = null;

            // Dispose is called before nulling so the effects' graphics resources are released and
            // not just dropped.
            quadEffect.Dispose();
            quadEffect = null;
            iceEffect.Dispose();
            iceEffect = null;

            instanceNums = null;

            checkPoints = null;

            FLtransforms = null;
		}

        /// <summary>
        /// Rebuilds every render list from scratch for the given course Position. Draw relies on
        /// the counts and arrays left here, so Update must run before each Draw.
        /// </summary>
        public void Update(GameTime gameTime, float Position)
        {
            // Reset instance counters.
            for (int i = 0; i < 8; i++)
            {
                // All counts start at zero so that quads from the previous frame are overwritten,
                // not appended to.
                instanceNums[i] = 0;
            }

            // x is the row (second dimension) and y the lane. The loop stops one short of the
            // upper bound, so Tiles[y, x + 1] below is always in range, and the last row is never
            // updated or drawn.
            for (int x = 0; x < Tiles.GetUpperBound(1); x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    // Each tile first takes the new Position; its DrawPosition is then tested
                    // against the depth window.
                    Tiles[y, x].Update(gameTime, Position);
                    if (Tiles[y, x].DrawPosition.Z < 20 && Tiles[y, x].DrawPosition.Z > -DrawDepth)
                    {
                        // The finish line model is anchored to lane 2 of row 5, raised 5 units
                        // above that tile.
                        if (x == 5 && y == 2)
                        {
                            finishLinePosition = Tiles[y, x].DrawPosition + new Vector3(0, 5, 0);
                        }

                        // Every non-empty tile in view gets a shadow quad 20 units below it,
                        // facing up.
                        if (Tiles[y, x].GetType() != typeof(EmptyTile))
                        {
                            shadowQuads[instanceNums[7]].Origin = Tiles[y, x].DrawPosition + new Vector3(0, -20, 0);
                            shadowQuads[instanceNums[7]].Normal = Vector3.Up;
                            shadowQuads[instanceNums[7]].Up = new Vector3(0, 0, -1);
                            shadowQuads[instanceNums[7]].update(10, 10);

                            instanceNums[7]++;
                        }

                        // Top faces face up with -Z as their up direction; boost, ice, reverse and
                        // slow tops below use the same setup.
                        if (Tiles[y, x].GetType() == typeof(StandardTile))
                        {
                            standardQuads[instanceNums[1]].Origin = Tiles[y, x].DrawPosition;
                            standardQuads[instanceNums[1]].Normal = Vector3.Up;
                            standardQuads[instanceNums[1]].Up = new Vector3(0, 0, -1);
                            standardQuads[instanceNums[1]].update(10, 10);

                            instanceNums[1]++;
                        }
                        if (Tiles[y, x].GetType() == typeof(RampTile))
                        {
                            // The four corner vectors put the -Z edge 4 units above the +Z edge,
                            // giving the sloped ramp top.
                            rampQuads[instanceNums[2]].Origin = Tiles[y, x].DrawPosition;
                            rampQuads[instanceNums[2]].Normal = Vector3.Up;
                            rampQuads[instanceNums[2]].Up = new Vector3(0, 0, -1);
                            rampQuads[instanceNums[2]].update((new Vector3(-5, 4, -5)), (new Vector3(5, 4, -5)), (new Vector3(-5, 0, 5)), (new Vector3(5, 0, 5)), false);

                            instanceNums[2]++;
                            
                            // The two side walls reach from 10 below the tile top up to the sloped
                            // edge. They use heights 9 and 5 with an origin 5 down, so the walls
                            // fill the space under the slope on both lanes' sides. Unlike flat
                            // tiles, a ramp gets both side walls whatever its neighbours are.
                            dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(-5, -5, 0);
                            dirtQuads[instanceNums[0]].Normal = Vector3.Left;
                            dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                            dirtQuads[instanceNums[0]].update((new Vector3(0, 9, -5)), (new Vector3(0, 5, 5)), (new Vector3(0, -5, -5)), (new Vector3(0, -5, 5)), true);

                            instanceNums[0]++;

                            dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(5, -5, 0);
                            dirtQuads[instanceNums[0]].Normal = Vector3.Right;
                            dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                            dirtQuads[instanceNums[0]].update((new Vector3(0, 5, 5)), (new Vector3(0, 9, -5)), (new Vector3(0, -5, 5)), (new Vector3(0, -5, -5)), true);

                            instanceNums[0]++;

                            // A ramp is never empty or ice, so the two inner checks always pass
                            // and only the dirt face is added when the next row is empty or ice.
                            if (Tiles[y, x + 1].GetType() == typeof(EmptyTile) || Tiles[y, x + 1].GetType() == typeof(IceTile))
                            {
                                if (Tiles[y, x].GetType() != typeof(EmptyTile))
                                {
                                    if (Tiles[y, x].GetType() != typeof(IceTile))
                                    {
                                        dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(0, -5, 5);
                                        dirtQuads[instanceNums[0]].Normal = Vector3.Backward;
                                        dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                                        dirtQuads[instanceNums[0]].update(10, 10);

                                        instanceNums[0] += 1;
                                    }
                                    else
                                    {
                                        if (Tiles[y, x + 1].GetType() == typeof(EmptyTile))
                                        {
                                            iceQuads[instanceNums[4]].Origin = Tiles[y, x].DrawPosition + new Vector3(0, -5, 5);
                                            iceQuads[instanceNums[4]].Normal = Vector3.Backward;
                                            iceQuads[instanceNums[4]].Up = new Vector3(0, 1, 0);
                                            iceQuads[instanceNums[4]].update(10, 10);

                                            instanceNums[4] += 1;
                                        }
                                    }
                                }
                            }
                        }

                        if (Tiles[y, x].GetType() == typeof(BoostTile))
                        {
                            // Boost, reverse and slow tiles only add a top here. Their walls come
                            // from the shared non-ramp block below.
                            boostQuads[instanceNums[3]].Origin = Tiles[y, x].DrawPosition;
                            boostQuads[instanceNums[3]].Normal = Vector3.Up;
                            boostQuads[instanceNums[3]].Up = new Vector3(0, 0, -1);
                            boostQuads[instanceNums[3]].update(10, 10);

                            instanceNums[3]++;
                        }

                        if (Tiles[y, x].GetType() == typeof(IceTile))
                        {
                            // Ice tops go into the ice group, so they are drawn last with alpha
                            // blending and lighting.
                            iceQuads[instanceNums[4]].Origin = Tiles[y, x].DrawPosition;
                            iceQuads[instanceNums[4]].Normal = Vector3.Up;
                            iceQuads[instanceNums[4]].Up = new Vector3(0, 0, -1);
                            iceQuads[instanceNums[4]].update(10, 10);

                            instanceNums[4] += 1;
                        }

                        if (Tiles[y, x].GetType() == typeof(ReverseTile))
                        {
                            reverseQuads[instanceNums[5]].Origin = Tiles[y, x].DrawPosition;
                            reverseQuads[instanceNums[5]].Normal = Vector3.Up;
                            reverseQuads[instanceNums[5]].Up = new Vector3(0, 0, -1);
                            reverseQuads[instanceNums[5]].update(10, 10);

                            instanceNums[5]++;
                        }

                        if (Tiles[y, x].GetType() == typeof(SlowTile))
                        {
                            slowQuads[instanceNums[6]].Origin = Tiles[y, x].DrawPosition;
                            slowQuads[instanceNums[6]].Normal = Vector3.Up;
                            slowQuads[instanceNums[6]].Up = new Vector3(0, 0, -1);
                            slowQuads[instanceNums[6]].update(10, 10);

                            instanceNums[6]++;
                        }

                        // Walls for every non-ramp kind. An empty or ice neighbour counts as open,
                        // so a solid tile gets a dirt wall facing it. An ice tile gets an ice wall
                        // only when the neighbour is empty, so adjacent ice tiles show no wall
                        // between them.
                        if (Tiles[y, x].GetType() != typeof(RampTile))
                        {
                            // The face on the Vector3.Backward side, 5 units out and 5 down, is
                            // added when the next row is open. The x bound keeps this test off the
                            // final visited row, which the else branch handles.
                            if (x < Tiles.GetUpperBound(1) - 1 && (Tiles[y, x + 1].GetType() == typeof(EmptyTile) || Tiles[y, x + 1].GetType() == typeof(IceTile)))
                            {
                                if (Tiles[y, x].GetType() != typeof(EmptyTile))
                                {
                                    if (Tiles[y, x].GetType() != typeof(IceTile))
                                    {

                                        dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(0, -5, 5);
                                        dirtQuads[instanceNums[0]].Normal = Vector3.Backward;
                                        dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                                        dirtQuads[instanceNums[0]].update(10, 10);

                                        instanceNums[0] += 1;
                                    }
                                    else if (Tiles[y, x + 1].GetType() == typeof(EmptyTile))
                                    {
                                        iceQuads[instanceNums[4]].Origin = Tiles[y, x].DrawPosition + new Vector3(0, -5, 5);
                                        iceQuads[instanceNums[4]].Normal = Vector3.Backward;
                                        iceQuads[instanceNums[4]].Up = new Vector3(0, 1, 0);
                                        iceQuads[instanceNums[4]].update(10, 10);

                                        instanceNums[4] += 1;
                                    }
                                }
                            }
                            else if (x >= Tiles.GetUpperBound(1) - 1)
                            {
                                // Only the final visited row reaches here, and it gets a closing
                                // dirt face whatever its neighbour holds.
                                dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(0, -5, 5);
                                dirtQuads[instanceNums[0]].Normal = Vector3.Backward;
                                dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                                dirtQuads[instanceNums[0]].update(10, 10);

                                instanceNums[0] += 1;
                            }
                            // The left-wall test uses y > 0 and the right-wall test y < 4 to
                            // avoid reading past lanes 0 and 4.
                            if (y > 0 && (Tiles[y - 1, x].GetType() == typeof(EmptyTile) || Tiles[y - 1, x].GetType() == typeof(IceTile)))
                            {
                                if (Tiles[y, x].GetType() != typeof(EmptyTile))
                                {
                                    if (Tiles[y, x].GetType() != typeof(IceTile))
                                    {
                                        // Unlike the ramp's side walls, these corners are a flat 5
                                        // up and 5 down from an origin 5 below the top, so the
                                        // wall spans from the tile top to 10 below.
                                        dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(-5, -5, 0);
                                        dirtQuads[instanceNums[0]].Normal = Vector3.Left;
                                        dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                                        dirtQuads[instanceNums[0]].update((new Vector3(0, 5, -5)), (new Vector3(0, 5, 5)), (new Vector3(0, -5, -5)), (new Vector3(0, -5, 5)), false);

                                        instanceNums[0] += 1;
                                    }
                                    else if (Tiles[y - 1, x].GetType() == typeof(EmptyTile))
                                    {
                                        // The ice variant of the left wall, made only when the
                                        // lane to the left is empty and not more ice.
                                        iceQuads[instanceNums[4]].Origin = Tiles[y, x].DrawPosition + new Vector3(-5, -5, 0);
                                        iceQuads[instanceNums[4]].Normal = Vector3.Left;
                                        iceQuads[instanceNums[4]].Up = new Vector3(0, 1, 0);
                                        iceQuads[instanceNums[4]].update((new Vector3(0, 5, -5)), (new Vector3(0, 5, 5)), (new Vector3(0, -5, -5)), (new Vector3(0, -5, 5)), false);

                                        instanceNums[4] += 1;
                                    }
                                }
                            }
                            // Mirror of the left-wall test for the lane at y + 1. Together the two
                            // tests mean the outer sides of lanes 0 and 4 never get walls.
                            if (y < 4 && (Tiles[y + 1, x].GetType() == typeof(EmptyTile) || Tiles[y + 1, x].GetType() == typeof(IceTile)))
                            {
                                if (Tiles[y, x].GetType() != typeof(EmptyTile))
                                {
                                    if (Tiles[y, x].GetType() != typeof(IceTile))
                                    {
                                        dirtQuads[instanceNums[0]].Origin = Tiles[y, x].DrawPosition + new Vector3(5, -5, 0);
                                        dirtQuads[instanceNums[0]].Normal = Vector3.Right;
                                        dirtQuads[instanceNums[0]].Up = new Vector3(0, 1, 0);
                                        dirtQuads[instanceNums[0]].update((new Vector3(0, 5, 5)), (new Vector3(0, 5, -5)), (new Vector3(0, -5, 5)), (new Vector3(0, -5, -5)), false);

                                        instanceNums[0] += 1;
                                    }
                                    else if (Tiles[y + 1, x].GetType() == typeof(EmptyTile))
                                    {
                                        iceQuads[instanceNums[4]].Origin = Tiles[y, x].DrawPosition + new Vector3(5, -5, 0);
                                        iceQuads[instanceNums[4]].Normal = Vector3.Right;
                                        iceQuads[instanceNums[4]].Up = new Vector3(0, 1, 0);
                                        iceQuads[instanceNums[4]].update((new Vector3(0, 5, 5)), (new Vector3(0, 5, -5)), (new Vector3(0, -5, 5)), (new Vector3(0, -5, -5)), false);

                                        instanceNums[4] += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Update vertex + index arrays
            vcounter = 0;
            icounter = 0;
            // Each quad i copies its 4 vertices to slots 4i..4i+3 and writes two triangles (0,1,2)
            // and (2,1,3). For example, i = 2 gives vertices 8–11 and indexes 12–17 = 8, 9, 10,
            // 10, 9, 11. The other seven groups below repeat this layout with their own counts.
            for (int i = 0; i < instanceNums[1]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    standardVertices[vcounter] = standardQuads[i].Vertices[j];
                    vcounter++;
                }
                standardIndexes[i * 6] = i * 4;
                standardIndexes[i * 6 + 1] = i * 4 + 1;
                standardIndexes[i * 6 + 2] = i * 4 + 2;
                standardIndexes[i * 6 + 3] = i * 4 + 2;
                standardIndexes[i * 6 + 4] = i * 4 + 1;
                standardIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            // Dirt walls can outnumber the other kinds, since one tile may add up to three walls.
            // That is why this group has the larger 1000-quad pool.
            for (int i = 0; i < instanceNums[0]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    dirtVertices[vcounter] = dirtQuads[i].Vertices[j];
                    vcounter++;
                }
                dirtIndexes[i * 6] = i * 4;
                dirtIndexes[i * 6 + 1] = i * 4 + 1;
                dirtIndexes[i * 6 + 2] = i * 4 + 2;
                dirtIndexes[i * 6 + 3] = i * 4 + 2;
                dirtIndexes[i * 6 + 4] = i * 4 + 1;
                dirtIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            for (int i = 0; i < instanceNums[2]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    rampVertices[vcounter] = rampQuads[i].Vertices[j];
                    vcounter++;
                }
                rampIndexes[i * 6] = i * 4;
                rampIndexes[i * 6 + 1] = i * 4 + 1;
                rampIndexes[i * 6 + 2] = i * 4 + 2;
                rampIndexes[i * 6 + 3] = i * 4 + 2;
                rampIndexes[i * 6 + 4] = i * 4 + 1;
                rampIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            for (int i = 0; i < instanceNums[3]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    boostVertices[vcounter] = boostQuads[i].Vertices[j];
                    vcounter++;
                }
                boostIndexes[i * 6] = i * 4;
                boostIndexes[i * 6 + 1] = i * 4 + 1;
                boostIndexes[i * 6 + 2] = i * 4 + 2;
                boostIndexes[i * 6 + 3] = i * 4 + 2;
                boostIndexes[i * 6 + 4] = i * 4 + 1;
                boostIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            for (int i = 0; i < instanceNums[4]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    iceVertices[vcounter] = iceQuads[i].Vertices[j];
                    vcounter++;
                }
                iceIndexes[i * 6] = i * 4;
                iceIndexes[i * 6 + 1] = i * 4 + 1;
                iceIndexes[i * 6 + 2] = i * 4 + 2;
                iceIndexes[i * 6 + 3] = i * 4 + 2;
                iceIndexes[i * 6 + 4] = i * 4 + 1;
                iceIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            for (int i = 0; i < instanceNums[5]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    reverseVertices[vcounter] = reverseQuads[i].Vertices[j];
                    vcounter++;
                }
                reverseIndexes[i * 6] = i * 4;
                reverseIndexes[i * 6 + 1] = i * 4 + 1;
                reverseIndexes[i * 6 + 2] = i * 4 + 2;
                reverseIndexes[i * 6 + 3] = i * 4 + 2;
                reverseIndexes[i * 6 + 4] = i * 4 + 1;
                reverseIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            for (int i = 0; i < instanceNums[6]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    slowVertices[vcounter] = slowQuads[i].Vertices[j];
                    vcounter++;
                }
                slowIndexes[i * 6] = i * 4;
                slowIndexes[i * 6 + 1] = i * 4 + 1;
                slowIndexes[i * 6 + 2] = i * 4 + 2;
                slowIndexes[i * 6 + 3] = i * 4 + 2;
                slowIndexes[i * 6 + 4] = i * 4 + 1;
                slowIndexes[i * 6 + 5] = i * 4 + 3;
            }

            vcounter = 0;
            icounter = 0;
            // Shadows use the same layout; their count is the number of non-empty tiles in view.
            for (int i = 0; i < instanceNums[7]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    shadowVertices[vcounter] = shadowQuads[i].Vertices[j];
                    vcounter++;
                }
                shadowIndexes[i * 6] = i * 4;
                shadowIndexes[i * 6 + 1] = i * 4 + 1;
                shadowIndexes[i * 6 + 2] = i * 4 + 2;
                shadowIndexes[i * 6 + 3] = i * 4 + 2;
                shadowIndexes[i * 6 + 4] = i * 4 + 1;
                shadowIndexes[i * 6 + 5] = i * 4 + 3;
            }
        }

		/// <summary>
		/// Draws the course from the arrays Update built. It sets the effects' textures and the
		/// device's blend and sampler states, and the order of groups decides what blends over
		/// what.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch sb, GraphicsDevice graphicsDevice, float Position, Matrix view, Matrix projection)
        {
            // The zero vector marks that Update has not yet placed the finish line.
            if (finishLinePosition != Vector3.Zero)
            {
                DrawFinishLine(finishLinePosition, graphicsDevice);
            }

            // Shadows go first, under alpha blending, so the opaque tiles drawn next cover them
            // where they overlap.
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            quadEffect.Texture = GameContent.tileShadow;
            // The anisotropic sampler set here stays in slot 0 for every group drawn after it in
            // this call.
            SamplerState ss = new SamplerState();
            ss.MaxAnisotropy = 8;
            ss.Filter = TextureFilter.Anisotropic;
            graphicsDevice.SamplerStates[0] = ss;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Each quad supplies 4 vertices and 2 triangles, hence count × 4 and count × 2.
                // The zero test skips a draw call with no primitives.
                if (instanceNums[7] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, shadowVertices, 0, instanceNums[7] * 4, shadowIndexes, 0, instanceNums[7] * 2);
            }

            // Opaque blending for all the solid tile groups that follow.
            graphicsDevice.BlendState = BlendState.Opaque;
            
            // All dirt walls share the theme's TileSides texture. Each later group swaps in its
            // own theme texture on the same effect before its pass.
            quadEffect.Texture = GameContent.gameThemes[themeNum].TileSides;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[0] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, dirtVertices, 0, instanceNums[0] * 4, dirtIndexes, 0, instanceNums[0] * 2);
            }
            quadEffect.Texture = GameContent.gameThemes[themeNum].TileTop;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[1] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, standardVertices, 0, instanceNums[1] * 4, standardIndexes, 0, instanceNums[1] * 2);
            }
            quadEffect.Texture = GameContent.gameThemes[themeNum].TileBoost;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[3] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, boostVertices, 0, instanceNums[3] * 4, boostIndexes, 0, instanceNums[3] * 2);
            }
            quadEffect.Texture = GameContent.gameThemes[themeNum].TileReverse;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[5] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, reverseVertices, 0, instanceNums[5] * 4, reverseIndexes, 0, instanceNums[5] * 2);
            }
            quadEffect.Texture = GameContent.gameThemes[themeNum].TileMud;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[6] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, slowVertices, 0, instanceNums[6] * 4, slowIndexes, 0, instanceNums[6] * 2);
            }
            quadEffect.Texture = GameContent.gameThemes[themeNum].TileRamp;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[2] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, rampVertices, 0, instanceNums[2] * 4, rampIndexes, 0, instanceNums[2] * 2);
            }

            // Ice is drawn last so that its blending covers everything already drawn.
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            // Ice uses its own lit effect and is re-blended with alpha over the opaque geometry
            // drawn before it.
            iceEffect.Texture = GameContent.gameThemes[themeNum].TileIce;
            foreach (EffectPass pass in iceEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (instanceNums[4] > 0) graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, iceVertices, 0, instanceNums[4] * 4, iceIndexes, 0, instanceNums[4] * 2);
            
                pass.Apply();
            }

        }

        /// <summary>
        /// Renders each mesh of the finish-line model at pos, with lighting, view and projection
        /// set again on every call.
        /// </summary>
        private void DrawFinishLine(Vector3 pos, GraphicsDevice gd)
        {
            foreach (ModelMesh mesh in GameContent.finishLine.Meshes)
            {
                // Each mesh effect is cast to BasicEffect by the foreach, so a model with any
                // other effect type throws InvalidCastException here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Direction = new Vector3(0, 0, -1);
                    effect.Projection = GameManager.Projection;
                    effect.View = GameManager.View;
                    // Applied in order: the bone's own transform, then a uniform 0.21 scale, then
                    // the move to pos. Scaling comes before translation, so pos itself is not
                    // scaled.
                    effect.World = FLtransforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.21F) * Matrix.CreateTranslation(pos);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Fills themeNum, trophyTimes, Tiles and checkPoints from the embedded course file, and
        /// clears the five GameManager transform arrays. Any failure is rethrown as
        /// InvalidDataException naming the course.
        /// </summary>
        private void LoadMap(int mapNum)
        {
            Stream s = null;
            try
            {
                Assembly a = Assembly.GetExecutingAssembly();
                // mapNum is padded to at least two digits. For example, 7 reads
                // "Run.courses.07.txt" and 12 reads "Run.courses.12.txt".
                s = a.GetManifestResourceStream("Run.courses." + mapNum.ToString("00") + ".txt");
                // If no resource has that name, the stream is null. The StreamReader constructor
                // then throws ArgumentNullException, which the catch below wraps.
                StreamReader sr = new StreamReader(s);
                string t = "";
                themeNum = Int32.Parse(sr.ReadLine());
                // Invariant culture makes "." the decimal separator whatever the device's locale.
                trophyTimes[0] = double.Parse(sr.ReadLine(), CultureInfo.InvariantCulture);
                trophyTimes[1] = double.Parse(sr.ReadLine(), CultureInfo.InvariantCulture);
                trophyTimes[2] = double.Parse(sr.ReadLine(), CultureInfo.InvariantCulture);
                t = sr.ReadToEnd();

                // Splitting on '\n' alone leaves a trailing "\r" on CRLF lines. Tile lines read
                // only their first five characters, so the "\r" does not affect them.
                string[] baseLines = t.Split('\n');
                int nSplits = 0;
                for (int i = 0; i < baseLines.Length; i++)
                {
                    // Dividers are counted with or without the "\r", as they are told below.
                    if (baseLines[i].Replace("\r", "") == "-----") nSplits++;
                }

                // Every line except the dividers becomes one row.
                Tiles = new BaseTile[5, baseLines.Length - nSplits];
                
                // These shared arrays are reset to empty each time a course loads.
                GameManager.standardTileTransforms = new Matrix[0];
                GameManager.rampTileTransforms = new Matrix[0];
                GameManager.boostTileTransforms = new Matrix[0];
                GameManager.boxFrontTransforms = new Matrix[0];
                GameManager.boxNoFrontTransforms = new Matrix[0];

                int n = 0;

                // The first row sits at -10 × rows + 20, and each row adds 10, so the last row
                // always lands at 10. For example, 3 rows give -10, 0 and 10.
                int start = -10 * (baseLines.Length - nSplits) + 20;
                foreach (string s1 in baseLines)
                {
                    if (s1.Replace("\r", "") == "-----")
                    {
                        // Records n, the number of tile rows read so far, which is the index of
                        // the row after the divider. For example, lines "11111", "11111", "-----",
                        // "10101" give checkPoints = [2] and 3 rows.
                        Array.Resize<int>(ref checkPoints, checkPoints.Length + 1);
                        checkPoints[checkPoints.Length - 1] = n;
                    }
                    else
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            // Lanes 0–4 map to offsets -20, -10, 0, 10 and 20, ten units apart.
                            // The second component is this row's position along the course.
                            Vector2 pos = new Vector2(-20 + i * 10, start);
                            // Each tile line must have at least 5 characters. A shorter line
                            // throws, and the catch below reports the course as unreadable. A
                            // character outside 0–6 leaves that slot null, and the loops in Update
                            // then fail on it.
                            switch (s1.Substring(i, 1))
                            {
                                case "0":
                                    Tiles[i,n] = (new EmptyTile(pos));
                                    break;
                                case "1":
                                    Tiles[i,n] = (new StandardTile(pos));
                                    break;
                                case "2":
                                    Tiles[i,n] = (new RampTile(pos));
                                    break;
                                case "3":
                                    Tiles[i,n] = (new BoostTile(pos));
                                    break;
                                case "4":
                                    Tiles[i,n] = (new IceTile(pos));
                                    break;
                                case "5":
                                    Tiles[i,n] = (new ReverseTile(pos));
                                    break;
                                case "6":
                                    Tiles[i,n] = (new SlowTile(pos));
                                    break;
                            }
                        }
                        n++;
                        start += 10;
                    }
                }
            }
            catch (Exception e)
            {
                // The original exception is kept as InnerException, so the exact parse or lookup
                // error is still available.
                throw new InvalidDataException("Course " + mapNum.ToString("00") + " could not be read.", e);
            }
            finally
            {
                // The stream is closed on success and on failure; it stays null only if the lookup
                // itself failed.
                if (s != null) s.Close();
            }
        }

        /// <summary>
        /// Draws outlined text: four copies in bcol offset one pixel diagonally, then the text in
        /// fcol on top. With centered set, the origin is half the measured string size, so pos
        /// becomes the text's centre.
        /// </summary>
        private void DrawStrokedFont(SpriteBatch sb, SpriteFont sf, string text, Vector2 pos, bool centered, Color bcol, Color fcol, float scale)
        {
            // The four offsets (±1, ±1) form the outline. Drawing them before the foreground keeps
            // them behind it.
            sb.DrawString(sf, text, (pos + new Vector2(-1, -1)), bcol, 0, (centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero), scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, (pos + new Vector2(1, -1)), bcol, 0, (centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero), scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, (pos + new Vector2(-1, 1)), bcol, 0, (centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero), scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, (pos + new Vector2(1, 1)), bcol, 0, (centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero), scale, SpriteEffects.None, 0);
            // The foreground is drawn last, at the unshifted pos, so it sits over the outline.
            sb.DrawString(sf, text, (pos), fcol, 0, (centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero), scale, SpriteEffects.None, 0);
        }
        
    }
}
