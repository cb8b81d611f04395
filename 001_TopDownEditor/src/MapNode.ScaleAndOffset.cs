using Microsoft.Xna.Framework;

namespace TopDownEditor
{
	public partial class MapNode
	{
		/// <summary>
		/// How a local map was drawn: the scale from world to map pixels and where the map's
		/// corner went, so world positions can be placed on the drawn map.
		/// </summary>
		public struct ScaleAndOffset
		{
			public float Scale;
			public Vector2 Offset;
		}
	}
}
