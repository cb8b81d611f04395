/*
 * Marks one map node on the world map with a pointer and its name, moving it each update to follow
 * the node's on-screen rectangle; selecting it scrolls the map toward it.
 */
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI
{
	class UIWorldMapNode : UIElementBase
	{
		UIWorldMap worldMap;
		MapNode mapNode;
		Rectangle position;
		public UIWorldMapNode (UIElementBase parent, UIWorldMap map, MapNode node) : base(parent, new Rectangle(0, 0, 32, 32), true)
		{
			worldMap = map;
			mapNode = node;
			new UISprite (this, "UI", "labelpointer_down", Point.Zero);
			new UILabel (this, node.Name, Point.Zero);

			Selected += ScrollTo;
		}

		protected override void Update ()
		{
			position = GameStatePlayGame.Overview.GetSelectableMap (mapNode.MapID).OnScreenRect;
			// Scales the location by 0.4, then shifts by half the size: location (200,100), size
			// (64,32) gives (48,24).
			var pos = new Point ((int)(position.Location.X * 0.4f), (int)(position.Location.Y * 0.4f)) - position.Size / new Point (2);
			 Offset.Location = pos;
		}

		void ScrollTo ()
		{
			worldMap.ScrollTo = -Offset.Center.ToVector2 () + Parent.Offset.Size.ToVector2 () * 0.25f;
		}
	}
}
