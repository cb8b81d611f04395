/*
 * Places one world-map location marker from a Tiled object. It looks up the level index from the
 * object's name, then reads save data and the rootway and toilet level lists to set its flags. The
 * owning map pushes its pan position, zoom and mode through CustomUpdate. Update renders the name
 * label into a render target once, and DrawUnique draws that texture below the object, grey when
 * the current warp mode excludes the location. Dispose frees the target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TiledCS;

namespace TopDownEditor.NewUI
{
	public class WorldMapLocation : UIElementBase
	{
		private UILabel label;

		private UIWorldMap.Types type;

		private Vector2 mapPosition;

		private bool enabled;

		private float mapZoom;

		private int mapId;

		private RenderTarget2D labelTarget;

		private UIWorldMap map;

		private UISprite icon;

		public TiledObject Obj
		{
			get;
			private set;
		}

		/// <summary>
		/// A label exists only for visited maps, so any unvisited map reports the unknown-map text.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (label != null)
				{
					return label.RawText;
				}
				return TextManager.Get("UI_Map_Unknown");
			}
		}

		public int MapID
		{
			get;
			private set;
		}

		public bool Rootway
		{
			get;
			private set;
		}

		public bool Goddess
		{
			get;
			private set;
		}

		public bool Toilet
		{
			get;
			private set;
		}

		/// <summary>
		/// Object coordinates are shifted by 9, halved, then zoomed; with x=100 and zoom=2 this
		/// gives (109)/2*2 = 109.
		/// </summary>
		public Rectangle BoxPosition => new Rectangle((int)((Obj.x + 9f) / 2f * mapZoom), (int)((Obj.y + 9f) / 2f * mapZoom), (int)((float)Obj.width / 2f * mapZoom), (int)((float)Obj.height / 2f * mapZoom));

		/// <summary>
		/// This is the same box plus half the rounded map pan; with mapPosition.X=40 the left edge
		/// above becomes 20+109 = 129.
		/// </summary>
		public Rectangle BoxPositionIncludeMapPosition => new Rectangle((int)(mapPosition.X / 2f + (Obj.x + 9f) / 2f * mapZoom), (int)(mapPosition.Y / 2f + (Obj.y + 9f) / 2f * mapZoom), (int)((float)Obj.width / 2f * mapZoom), (int)((float)Obj.height / 2f * mapZoom));

		public bool Visited
		{
			get;
			private set;
		}

		public Vector2 MapCoordinates
		{
			get;
			private set;
		}

		public Point MapSize
		{
			get;
			private set;
		}

		public WorldMapLocation(UIWorldMap map, TiledObject obj)
			: base(null, new Rectangle(0, 0, 0, 0))
		{
			this.map = map;
			Obj = obj;
			MapCoordinates = new Vector2(obj.x, obj.y);
			MapSize = new Point((int)obj.width, (int)obj.height);
			mapId = GameStatePlayGame.Overview.GetLevelIndexOf(obj.name);
			MapID = mapId;
			// The label is created only for visited maps, and Update relies on this because it
			// renders a label only when Visited is true.
			Visited = GameStatePlayGame.saveData.PlayerData.HasVisitedMap(mapId);
			if (Visited)
			{
				string text = TextManager.Get($"MapName_{mapId}");
				label = new UILabel(null, text, new Point(0, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.WriteFullWord, TextStyleEnum.World_Map_Text);
			}
			Goddess = GameStatePlayGame.saveData.PlayerData.GoddessStatuePlacesVisited.Contains(MapID);
			// A level in both lists is not an error, because each loop only sets its own flag.
			foreach (int level in GameStatePlayGame.RootwayLevels)
			{
				if (level == MapID)
				{
					Rootway = true;
					break;
				}
			}
			foreach (int level in GameStatePlayGame.ToiletLevels)
			{
				if (level == MapID)
				{
					Toilet = true;
					break;
				}
			}
			UIFeature_Pressable pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.None, null, UIFeature_Pressable.MouseClicks.Left_Click)) as UIFeature_Pressable;
			pressable.Clicked += delegate
			{
				base.Root.Select(this);
			};
		}

		public Rectangle RawPosition()
		{
			return new Rectangle((int)Obj.x, (int)Obj.y, (int)Obj.width, (int)Obj.height);
		}

		protected override void Update()
		{
			// The render target is made only once, after the root's first update, because the null
			// check stops any later rebuild.
			if (base.Root.HasUpdatedOnce && labelTarget == null && Visited)
			{
				labelTarget = new RenderTarget2D(Renderer.StaticGraphicsDevice, 128, 20, mipMap: false, SurfaceFormat.Color, DepthFormat.None);
				Renderer.StaticGraphicsDevice.SetRenderTarget(labelTarget);
				Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
				Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, null);
				// This centres the label in the 128-pixel target; a rendered width of 40 gives an
				// offset of 64-20 = 44.
				label.Offset.X = labelTarget.Width / 2 - label.RenderedWidth / 2;
				label.Offset.Y = 0;
				label.UpdatePosition();
				label.SetDrawColor_SpecialUse(Color.White);
				label.ActualDraw(null, Color.White);
				Renderer.StaticSpriteBatch.End();
			}
			// The mode comes from the last CustomUpdate call, so it reflects the map's state as of
			// that push.
			switch (type)
			{
			case UIWorldMap.Types.View:
				enabled = true;
				break;
			case UIWorldMap.Types.RootwayWarp:
				enabled = Rootway;
				break;
			case UIWorldMap.Types.GoddessWarp:
				enabled = Goddess;
				break;
			case UIWorldMap.Types.ToiletWarp:
				enabled = Toilet;
				break;
			}
		}

		public void CustomUpdate(UIWorldMap map)
		{
			// The pan is rounded to whole pixels so the drawn label does not land on fractional
			// positions.
			mapPosition = map.MapPosition.RoundToPoint().ToVector2();
			mapZoom = map.Zoom;
			type = map.Type;
		}

		public void Dispose()
		{
			labelTarget?.Dispose();
		}

		protected override void DrawUnique(BaseGame game, Color color)
		{
			if (labelTarget != null)
			{
				Color white = Color.White;
				// The tint reads map.Type directly, so greying follows the map's current mode even
				// before CustomUpdate runs.
				if (map.Type == UIWorldMap.Types.RootwayWarp && !Rootway)
				{
					white = Color.Gray;
				}
				if (map.Type == UIWorldMap.Types.GoddessWarp && !Goddess)
				{
					white = Color.Gray;
				}
				if (map.Type == UIWorldMap.Types.ToiletWarp && !Toilet)
				{
					white = Color.Gray;
				}
				int x = (int)Obj.x;
				int y = (int)Obj.y;
				// This is the object's horizontal centre with the same +9 shift, zoomed; with
				// x=100, width=30 and zoom=1.5 it gives (9+100+15)*1.5 = 186 plus the pan.
				float x2 = mapPosition.X + (float)(int)((float)(9 + x + (int)((float)Obj.width / 2f)) * mapZoom);
				// The label is placed 5 units below the object's bottom edge, scaled by zoom.
				float y2 = mapPosition.Y + (float)(int)((5 + y + Obj.height) * mapZoom);
				Vector2 value = new Vector2(x2, y2) + base.Root.AnimateOffset;
				Vector2 value2 = new Vector2((float)labelTarget.Width / 2f, 0f);
				value2 = value2.ToPoint().ToVector2();
				// With the origin at the target's top centre and a scale of 2, the label is
				// centred under the marker and hangs downward from that point.
				Renderer.StaticSpriteBatch.Draw(labelTarget, value + ShakeOffset.ToVector2(), null, white, 0f, value2, 2f, SpriteEffects.None, 0f);
			}
		}
	}
}
