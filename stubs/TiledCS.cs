// A small replacement for the TiledCS library (a reader of Tiled .tmx maps and .tsx tilesets),
// which is not served here: it reads the parts the game's world map uses (map size, tile layers,
// object layers, tilesets) from the XML files, with uncompressed CSV tile data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace TiledCS
{
    public class TiledMap
    {
        public int Width;
        public int Height;
        public int TileWidth;
        public int TileHeight;
        public TiledLayer[] Layers = new TiledLayer[0];
        public TiledMapTileset[] Tilesets = new TiledMapTileset[0];

        public TiledMap()
        {
        }

        public TiledMap(string path)
        {
            XElement map = XDocument.Load(path).Root;
            Width = Int(map, "width");
            Height = Int(map, "height");
            TileWidth = Int(map, "tilewidth");
            TileHeight = Int(map, "tileheight");

            List<TiledMapTileset> tilesets = new List<TiledMapTileset>();
            foreach (XElement tileset in map.Elements("tileset"))
            {
                tilesets.Add(new TiledMapTileset() { firstgid = Int(tileset, "firstgid"), source = (string)tileset.Attribute("source") });
            }
            Tilesets = tilesets.ToArray();

            List<TiledLayer> layers = new List<TiledLayer>();
            foreach (XElement element in map.Elements())
            {
                if (element.Name == "layer")
                {
                    TiledLayer layer = new TiledLayer() { name = (string)element.Attribute("name"), type = "tilelayer", width = Int(element, "width"), height = Int(element, "height") };
                    // Only the CSV text inside data is read, and any encoding or compression
                    // attribute is ignored. Base64 tile data therefore fails in int.Parse in this
                    // stub, whereas TiledCS decodes base64 data, including gzip and zlib
                    // compressed data.
                    string csv = (string)element.Element("data") ?? "";
                    List<int> data = new List<int>();
                    foreach (string value in csv.Split(new[] { ',', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        data.Add(int.Parse(value, CultureInfo.InvariantCulture));
                    }
                    layer.data = data.ToArray();
                    layers.Add(layer);
                }
                else if (element.Name == "objectgroup")
                {
                    TiledLayer layer = new TiledLayer() { name = (string)element.Attribute("name"), type = "objectgroup" };
                    List<TiledObject> objects = new List<TiledObject>();
                    foreach (XElement obj in element.Elements("object"))
                    {
                        objects.Add(new TiledObject()
                        {
                            id = Int(obj, "id"),
                            name = (string)obj.Attribute("name") ?? "",
                            gid = Int(obj, "gid"),
                            x = Float(obj, "x"),
                            y = Float(obj, "y"),
                            width = Float(obj, "width"),
                            height = Float(obj, "height"),
                        });
                    }
                    layer.objects = objects.ToArray();
                    layers.Add(layer);
                }
            }
            Layers = layers.ToArray();
        }

        /// <summary>
        /// The map's tileset that the tile number belongs to: the one with the highest first
        /// number not above it. Null for the empty tile, 0.
        /// </summary>
        public TiledMapTileset GetTiledMapTileset(int gid)
        {
            TiledMapTileset found = null;
            foreach (TiledMapTileset tileset in Tilesets)
            {
                if (gid >= tileset.firstgid && (found == null || tileset.firstgid > found.firstgid))
                {
                    found = tileset;
                }
            }
            return gid <= 0 ? null : found;
        }

        /// <summary>
        /// Where the tile's image is in its tileset's image; null for the empty tile.
        /// </summary>
        public TiledSourceRect GetSourceRect(TiledMapTileset mapTileset, TiledTileset tileset, int gid)
        {
            if (mapTileset == null || tileset == null || gid <= 0 || tileset.Columns <= 0)
            {
                return null;
            }
            int index = gid - mapTileset.firstgid;
            return new TiledSourceRect()
            {
                x = tileset.Margin + index % tileset.Columns * (tileset.TileWidth + tileset.Spacing),
                y = tileset.Margin + index / tileset.Columns * (tileset.TileHeight + tileset.Spacing),
                width = tileset.TileWidth,
                height = tileset.TileHeight,
            };
        }

        internal static int Int(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? 0 : (int)float.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        internal static float Float(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? 0 : float.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }
    }

    public class TiledMapTileset
    {
        public int firstgid;
        public string source;
    }

    public class TiledLayer
    {
        public string name;
        public string type;
        public int width;
        public int height;
        /// <summary>
        /// Tile numbers row by row; null for an object layer.
        /// </summary>
        public int[] data;
        /// <summary>
        /// Null for a tile layer.
        /// </summary>
        public TiledObject[] objects;
    }

    public class TiledObject
    {
        public int id;
        public string name;
        /// <summary>
        /// The tile drawn for the object, or 0 for a plain area.
        /// </summary>
        public int gid;
        public float x;
        public float y;
        public float width;
        public float height;
    }

    public class TiledImage
    {
        public string source;
        public int width;
        public int height;
    }

    public class TiledTileset
    {
        public string Name;
        public int TileWidth;
        public int TileHeight;
        public int TileCount;
        public int Columns;
        public int Margin;
        public int Spacing;
        public TiledImage Image;

        public TiledTileset(string path)
        {
            XElement tileset = XDocument.Load(path).Root;
            Name = (string)tileset.Attribute("name") ?? Path.GetFileNameWithoutExtension(path);
            TileWidth = TiledMap.Int(tileset, "tilewidth");
            TileHeight = TiledMap.Int(tileset, "tileheight");
            TileCount = TiledMap.Int(tileset, "tilecount");
            Columns = TiledMap.Int(tileset, "columns");
            Margin = TiledMap.Int(tileset, "margin");
            Spacing = TiledMap.Int(tileset, "spacing");
            XElement image = tileset.Element("image");
            if (image != null)
            {
                Image = new TiledImage() { source = (string)image.Attribute("source"), width = TiledMap.Int(image, "width"), height = TiledMap.Int(image, "height") };
            }
        }
    }

    public class TiledSourceRect
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }
}
