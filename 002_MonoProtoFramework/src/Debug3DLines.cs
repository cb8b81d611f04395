/*
 * Collects debug line segments in fixed-size vertex arrays and draws them as a line list. Lines
 * added through AddNewLine, AddNewBox and Add3DAxes go into a per-frame buffer that Update
 * empties, so callers must add them again every frame between Update and Draw. The AddPerm methods
 * fill a second buffer that stays until ClearPermanentPoints. Both buffers share one index array
 * that Init fills with 0, 1, 2, ..., so Init must run before the first Draw. Every add writes
 * vertices in pairs, which keeps each count even so Draw can pass count / 2 as the number of
 * lines.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    public static class Debug3DLines
    {
        /// <summary>
        /// Per-frame vertices; each consecutive pair is one segment, so the 100000 slots hold at
        /// most 50000 lines.
        /// </summary>
        static VertexPositionColor[] pointList = new VertexPositionColor[MAXLINECOUNT];
        /// <summary>
        /// Index list shared by both buffers; until Init runs every entry is zero, and every drawn
        /// line would collapse onto the first vertex.
        /// </summary>
        static int[] lineListIndices = new int[MAXLINECOUNT];

        /// <summary>
        /// Vertices that survive Update and are dropped only by ClearPermanentPoints.
        /// </summary>
        static VertexPositionColor[] permanentpointList = new VertexPositionColor[MAXLINECOUNT];

        /// <summary>
        /// Number of used vertices in pointList, always even, and also the slot where the next line
        /// is written.
        /// </summary>
        static int currentframepoints;
        static int permanentlinepoints;

        /// <summary>
        /// Counted in vertices, not lines; both vertex arrays and the index array use this size.
        /// </summary>
        const int MAXLINECOUNT = 100000;

        /// <summary>
        /// Read at the moment each AddNewLine or AddNewBox call writes its vertices, so changing it
        /// later does not recolour lines already added; Add3DAxes and the permanent methods ignore
        /// it.
        /// </summary>
        public static Color LineColor = Color.White;

        public static void Init()
        {
            // Index i points at vertex i, so the line list draws vertex pairs in array order.
            for (int i = 0; i < lineListIndices.Length; i++)
            {
                lineListIndices[i] = i;
            }
        }

        public static void Update()
        {
            // Only the count is reset; old vertices stay in the array but lie past the count and
            // are not drawn.
            currentframepoints = 0;
        }

        public static void Draw(GraphicsDevice gd)
        {
            // Skipped when nothing was added this frame. Example: after one AddNewBox the count is
            // 24 vertices, drawn as 24 / 2 = 12 lines.
            if (currentframepoints != 0)
                gd.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.LineList, pointList, 0, MAXLINECOUNT, lineListIndices, 0, currentframepoints / 2);

            // Permanent lines are drawn after the per-frame ones, using the same index list.
            if (permanentlinepoints != 0)
                gd.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.LineList, permanentpointList, 0, MAXLINECOUNT, lineListIndices, 0, permanentlinepoints / 2);
        }

        public static void AddNewLine(Vector3 start, Vector3 end)
        {
            // Counts stay even and the length is even, so passing this check leaves room for both
            // vertices; once the buffer is full, further lines are dropped without any signal.
            if (currentframepoints >= pointList.Length)
                return;

            pointList[currentframepoints].Position = start;
            pointList[currentframepoints].Color = LineColor;
            currentframepoints++;

            pointList[currentframepoints].Position = end;
            pointList[currentframepoints].Color = LineColor;
            currentframepoints++;
        }

        public static void AddNewLine(Vector3 start, Vector3 end, Matrix adjustmentmatrix)
        {
            if (currentframepoints >= pointList.Length)
                return;

            // Both endpoints are transformed before they are stored, so the buffer holds only
            // final positions.
            pointList[currentframepoints].Position = Vector3.Transform(start, adjustmentmatrix);
            pointList[currentframepoints].Color = LineColor;
            currentframepoints++;

            pointList[currentframepoints].Position = Vector3.Transform(end, adjustmentmatrix);
            pointList[currentframepoints].Color = LineColor;
            currentframepoints++;
        }

        /// <summary>
        /// Adds the 12 edges of an axis-aligned box spanning bottomleftcorner to bottomleftcorner +
        /// (x, y, z). Each edge checks capacity on its own, so near the limit only part of a box
        /// may appear.
        /// </summary>
        public static void AddNewBox(Vector3 bottomleftcorner, float x, float y, float z)
        {
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, y, 0));
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, 0, z));

            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(0, y, z));
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(0, 0, z));

            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(x, 0, 0));

            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(x, y, 0));
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(x, y, z));
            AddNewLine(bottomleftcorner + new Vector3(0, 0, z), bottomleftcorner + new Vector3(x, 0, z));

            AddNewLine(bottomleftcorner + new Vector3(x, 0, 0), bottomleftcorner + new Vector3(x, 0, z));
            AddNewLine(bottomleftcorner + new Vector3(x, y, 0), bottomleftcorner + new Vector3(x, 0, 0));
            AddNewLine(bottomleftcorner + new Vector3(x, y, z), bottomleftcorner + new Vector3(x, y, 0));
            AddNewLine(bottomleftcorner + new Vector3(x, 0, z), bottomleftcorner + new Vector3(x, y, z));
        }

        public static void AddNewBox(Vector3 bottomleftcorner, float x, float y, float z, float yrotation)
        {
            // Half the box size, used so that the rotation turns the box about its centre rather
            // than about its corner.
            Vector3 middle = new Vector3(x / 2, y / 2, z / 2);

            Matrix yrotationmatrix = Matrix.CreateRotationY(MathHelper.ToRadians(-yrotation));
            Matrix setOriginTo000 = Matrix.CreateTranslation(-(bottomleftcorner + middle));
            Matrix setToCurrentPosition = Matrix.CreateTranslation(bottomleftcorner + middle);

            // With XNA row vectors the product applies left to right: move the centre to the
            // origin, rotate about Y by -yrotation degrees, then move back. Example: a 10 by 2
            // footprint rotated by 90 becomes 2 by 10 around the same centre.
            Matrix adjustmentmatrix = (setOriginTo000 * yrotationmatrix) * setToCurrentPosition;


            // The same 12 edges as the unrotated overload, each passed through adjustmentmatrix.
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, y, 0), adjustmentmatrix);
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, 0, z), adjustmentmatrix);

            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(0, y, z),adjustmentmatrix);
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(0, 0, z),adjustmentmatrix);

            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(x, 0, 0),adjustmentmatrix);

            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(x, y, 0),adjustmentmatrix);
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(x, y, z),adjustmentmatrix);
            AddNewLine(bottomleftcorner + new Vector3(0, 0, z), bottomleftcorner + new Vector3(x, 0, z),adjustmentmatrix);

            AddNewLine(bottomleftcorner + new Vector3(x, 0, 0), bottomleftcorner + new Vector3(x, 0, z),adjustmentmatrix);
            AddNewLine(bottomleftcorner + new Vector3(x, y, 0), bottomleftcorner + new Vector3(x, 0, 0),adjustmentmatrix);
            AddNewLine(bottomleftcorner + new Vector3(x, y, z), bottomleftcorner + new Vector3(x, y, 0),adjustmentmatrix);
            AddNewLine(bottomleftcorner + new Vector3(x, 0, z), bottomleftcorner + new Vector3(x, y, z),adjustmentmatrix);
        }

        // add a 3d axis, for rotation debugging
        public static void Add3DAxes(Vector3 startpoint, Vector3 xpos, Vector3 ypos, Vector3 zpos)
        {
            // Needs room for six vertices; because the test uses >=, it also refuses when exactly
            // six slots remain.
            if (currentframepoints + 6 >= pointList.Length)
                return;

            // The X axis is drawn green, Y blue and Z red. Each axis runs from startpoint to
            // startpoint plus its vector, which is not normalised or scaled here.
            pointList[currentframepoints].Position = startpoint;
            pointList[currentframepoints].Color = Color.Green;
            currentframepoints++;
            pointList[currentframepoints].Position = startpoint + xpos;
            pointList[currentframepoints].Color = Color.Green;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint;
            pointList[currentframepoints].Color = Color.Blue;
            currentframepoints++;
            pointList[currentframepoints].Position = startpoint + ypos;
            pointList[currentframepoints].Color = Color.Blue;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint;
            pointList[currentframepoints].Color = Color.Red;
            currentframepoints++;
            pointList[currentframepoints].Position = startpoint + zpos;
            pointList[currentframepoints].Color = Color.Red;
            currentframepoints++;
        }

        public static void ClearPermanentPoints()
        {
            // Resetting the count is enough, because later adds overwrite the old vertices.
            permanentlinepoints = 0;
        }

        public static void AddPermNewLine(Vector3 p1, Vector3 p2)
        {
            // The same even-count reasoning as in AddNewLine applies to this buffer.
            if (permanentlinepoints >= permanentpointList.Length)
                return;

            permanentpointList[permanentlinepoints].Position = p1;
            // Permanent lines are always white, whatever LineColor holds.
            permanentpointList[permanentlinepoints].Color = Color.White;

            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = p2;
            permanentpointList[permanentlinepoints].Color = Color.White;

            permanentlinepoints++;
        }

        // add a 3d axis, for rotation debugging
        public static void AddPerm3DAxes(Vector3 startpoint, Vector3 xpos, Vector3 ypos, Vector3 zpos)
        {
            // Same six-vertex check and colours as Add3DAxes, written to the permanent buffer.
            if (permanentlinepoints + 6 >= permanentpointList.Length)
                return;

            permanentpointList[permanentlinepoints].Position = startpoint;
            permanentpointList[permanentlinepoints].Color = Color.Green;
            permanentlinepoints++;
            
            permanentpointList[permanentlinepoints].Position = startpoint + xpos;
            permanentpointList[permanentlinepoints].Color = Color.Green;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint;
            permanentpointList[permanentlinepoints].Color = Color.Blue;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint + ypos;
            permanentpointList[permanentlinepoints].Color = Color.Blue;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint;
            permanentpointList[permanentlinepoints].Color = Color.Red;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint + zpos;
            permanentpointList[permanentlinepoints].Color = Color.Red;
            permanentlinepoints++;
        }
    }
}
