/*
 * Holds a list of rain drip emitters on an object and spawns raindrops from them while the game is
 * being previewed or played. Each emitter is a Vector4: X and Y give the offset from the object, Z
 * the fall height, and W a signed horizontal spread. The sign of W sets the drip direction.
 * Emitters can be built from, and written back to, a pipe-separated text form. Update runs at most
 * once per frame and keeps one random counter per emitter; when a counter reaches 1 it fires a
 * drop.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TopDownEditor
{
    public class Component_RainDrip
    {
        /// <summary>
        /// Each entry is (x, y, height, spread). The spread's sign picks the direction and its size
        /// sets the random horizontal scatter.
        /// </summary>
        public List<Vector4> drips = new List<Vector4>();
        /// <summary>
        /// Holds one accumulator per drip. It is rebuilt whenever its length no longer matches the
        /// drip list.
        /// </summary>
        float[] dripCounter = new float[0];
        const float MinimumXOffset = 0.0f;

        public Component_RainDrip()
        {

        }
        public Component_RainDrip(Component_RainDrip rainDrip)
        {
            foreach (Vector4 drip in rainDrip.drips)
            {
                drips.Add(drip);
            }
        }
        /// <summary>
        /// Tokens without exactly four comma-separated fields, such as a leading marker token, are
        /// skipped.
        /// </summary>
        public Component_RainDrip(string interiorText)
        {
            string[] interiors = interiorText.Split('|');
            foreach (string instr in interiors)
            {
                string[] data = instr.Split(',');
                if (data.Length == 4)
                {
                    drips.Add(new Vector4(UtilityFunctions.ParseFloat(data[0]), UtilityFunctions.ParseFloat(data[1]), UtilityFunctions.ParseFloat(data[2]), UtilityFunctions.ParseFloat(data[3])));
                }
            }
        }

        internal void SaveForInterior(StreamWriter file)
        {
            if (drips.Count == 0)
            {
                return;
            }
            // Writes one line, for example "DripStart|10,4,32,6|20,4,32,-6". Objects with no drips
            // write nothing.
            file.Write("DripStart");
            foreach (Vector4 drip in drips)
            {
                file.Write($"|{drip.X},{drip.Y},{drip.Z},{drip.W}");
            }
            file.WriteLine();
        }

        public void AddDrip(Vector2 position, int height, int maxOffset)
        {
            // Snaps the position down to even pixels: 7.6 gives (int)3.8 = 3, and 3 * 2 = 6.
            position.X = (int)(position.X / 2) * 2;
            position.Y = (int)(position.Y / 2) * 2;
            drips.Add(new Vector4(position, height, maxOffset));
        }
        public void DeleteDrip(int index)
        {
            if (index >= 0 && index < drips.Count)
            {
                drips.RemoveAt(index);
            }
        }

        int lastFrameUpdated = 0;
        public void Update(Point objectLocation, ScriptableGameObject obj)
        {
            // Guards against a second call in the same update frame, so several callers cannot
            // speed up the drip rate.
            if (lastFrameUpdated == BaseGame.UpdateFrames)
            {
                //Already done
                return;
            }
            if (!GameStateGameModeEditor.PreviewingPlayerMovement) //no rain in edit mode
            {
                return;
            }
            lastFrameUpdated = BaseGame.UpdateFrames;
            if (GameStatePlayGame.Weather.RainValue > 0.1f || GameStatePlayGame.Weather.PuddleValue > 0.05f)
            {
                if (dripCounter.Length != drips.Count)
                {
                    //Refresh drips incase they do no match
                    dripCounter = new float[drips.Count];
                    for (int i = 0; i < dripCounter.Length; i++)
                    {
                        // Random starting values from 0 to 0.89 keep new drips from all falling
                        // together.
                        dripCounter[i] = BaseGame.randgenerator.Next(90) / 100.0f;
                    }
                }

                for (int i = 0; i < drips.Count; i++)
                {
                    // The base rate uses a puddle value of at least 0.5. With no puddles and rain
                    // at 1, the step is (0.0025 + 0.002) times a random factor from 0 to 1.99.
                    // That averages about 0.0045 per frame, or one drop every 220 or so frames.
                    dripCounter[i] += ((Math.Max(0.5f, GameStatePlayGame.Weather.PuddleValue) * 0.005f) + GameStatePlayGame.Weather.RainValue * 0.002f) * BaseGame.randgenerator.Next(200) / 100.0f;
                    if (dripCounter[i] >= 1.0f)
                    {
                        dripCounter[i] = 0.0f;

                        // The scatter is drawn from -|W| to |W|-1. For W = -3 that is -3..2. When
                        // W is 0, the offset is 0.
                        Vector2 offsetWidthReduced = new Vector2(-Math.Abs(drips[i].W) + BaseGame.randgenerator.Next((int)Math.Abs(drips[i].W) * 2), 0.0f);
                        bool isDownwards = drips[i].W > 0;

                        Vector2 dropPosition;
                        // Flipped objects mirror the drip's X offset from the object's right edge.
                        if (obj.Flip == 1)
                        {
                            dropPosition = objectLocation.ToVector2() + new Vector2(obj.Location.Width, 0) + new Vector2(-drips[i].X, drips[i].Y);
                        }
                        else
                        {
                            dropPosition = objectLocation.ToVector2() + new Vector2(drips[i].X, drips[i].Y);
                        }

                        // A drop is created only if the top or the bottom of its fall lies on
                        // screen.
                        if (BaseGame.CameraWindowRect.Contains(dropPosition) || BaseGame.CameraWindowRect.Contains(dropPosition + new Vector2(0, drips[i].Z)))
                        {
                            Weather.RainDrop.CreateDrip(dropPosition + (offsetWidthReduced), drips[i].Z, isDownwards, obj.drawLayer);
                        }
                    }
                }

            }

        }

        public void DrawOverlay(int index, Point offset, Color color, BaseGame game)
        {
            // Draws the editor marker for one drip: a horizontal bar about as wide as the spread,
            // a vertical line as long as the fall height, and a short tick where the fall ends.
            Vector2 a = new Vector2(drips[index].X, drips[index].Y) + offset.ToVector2();
            game.DrawLine(color, a + (new Vector2(-drips[index].W - 8, 0)), a + (new Vector2(drips[index].W - 2 + 8, 0)), 2);
            game.DrawLine(color, a, a + (new Vector2(0, drips[index].Z)), 2);
            game.DrawLine(color, a + (new Vector2(-4, drips[index].Z)), a + (new Vector2(2, drips[index].Z)), 2);
        }
    }
}
