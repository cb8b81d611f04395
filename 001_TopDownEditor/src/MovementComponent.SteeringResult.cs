using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public partial class MovementComponent
    {
        /// <summary>
        /// A tile a sim can step to next when steering straight for a point instead of following
        /// a route; steering gives them best first.
        /// </summary>
        public struct SteeringResult
        {
            public Point Tile;
        }
    }
}
