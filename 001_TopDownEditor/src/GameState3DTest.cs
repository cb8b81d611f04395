using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// The editor's 3D test view (Toggle 3D): a 3D test player walks over the outline of the map
    /// that was open when the view was built, drawn as debug lines through the 3D camera.
    /// </summary>
    internal class GameState3DTest
    {
        private TopDownMap map;
        private Player3D player = new Player3D();

        public GameState3DTest(TopDownMap map)
        {
            this.map = map;
            Debug3DLines.Init();
            // The map's extent lies flat on the ground plane, one unit per pixel.
            Debug3DLines.ClearPermanentPoints();
            Debug3DLines.AddPermNewLine(Vector3.Zero, new Vector3(map.PixelWidth, 0, 0));
            Debug3DLines.AddPermNewLine(new Vector3(map.PixelWidth, 0, 0), new Vector3(map.PixelWidth, 0, map.PixelHeight));
            Debug3DLines.AddPermNewLine(new Vector3(map.PixelWidth, 0, map.PixelHeight), new Vector3(0, 0, map.PixelHeight));
            Debug3DLines.AddPermNewLine(new Vector3(0, 0, map.PixelHeight), Vector3.Zero);
        }

        /// <summary>
        /// The frame's lines are dropped before the player adds this frame's ones.
        /// </summary>
        public void Update()
        {
            Debug3DLines.Update();
            player.Update();
        }

        public void Draw(BaseGame game)
        {
            Debug3DLines.Draw(game.GraphicsDevice);
        }
    }
}
