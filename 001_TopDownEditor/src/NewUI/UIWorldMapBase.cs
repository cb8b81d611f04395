using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TiledCS;

namespace TopDownEditor.NewUI
{
    /// <summary>
    /// The world map screen's data: the Tiled map of the world (Data\WorldMap\World.tmx) and its
    /// tilesets, keyed by the source name the map refers to them by. Without the map file the map
    /// is blank.
    /// </summary>
    public class UIWorldMapBase : UIElementBase
    {
        public static string MapFile
        {
            get { return Path.Combine(BaseGame.DataPath, "WorldMap", "World.tmx"); }
        }

        protected TiledMap tiledMap;
        protected Dictionary<string, TiledTileset> tilesets = new Dictionary<string, TiledTileset>();

        public UIWorldMapBase(UIElementBase parent)
            : base(parent, new Rectangle(0, 0, 0, 0), false)
        {
            if (!File.Exists(MapFile))
            {
                tiledMap = new TiledMap() { Width = 1, Height = 1, TileWidth = 16, TileHeight = 16 };
                return;
            }
            tiledMap = new TiledMap(MapFile);
            string folder = Path.GetDirectoryName(MapFile);
            foreach (TiledMapTileset mapTileset in tiledMap.Tilesets)
            {
                if (!tilesets.ContainsKey(mapTileset.source))
                {
                    tilesets.Add(mapTileset.source, new TiledTileset(Path.Combine(folder, mapTileset.source)));
                }
            }
        }
    }
}
