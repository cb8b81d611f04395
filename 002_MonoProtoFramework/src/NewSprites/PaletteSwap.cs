/*
 * Loads palette swaps from image folders and makes recoloured copies of textures with them.
 * PaletteSwapperManager reads each swap folder into an ordered list of collections, each a list of
 * colour rows. A PaletteSwapInstance picks a row per collection and, in Apply, builds a
 * from-colour to to-colour map that TextureEffects bakes into a cached copy of the texture.
 * TextureEffects keeps one copy per texture and key until Clear, which Load calls, so a reload
 * never hands out copies baked from old palette data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// The colour swaps a sprite can wear. A swap such as "Player" is the folder
    /// Graphics/PaletteSwaps/Player holding one image per collection, named "index_Name.png"
    /// (0_Skin.png, 1_Hair.png, ...). Row 0 of a collection's image holds the colours the sprites
    /// are drawn in; each further row is a palette that replaces them colour for colour (a
    /// transparent pixel ends a row).
    /// </summary>
    public static class PaletteSwapperManager
    {
        public const string FOLDER = "PaletteSwaps";

        public class Collection
        {
            public string Name;
            public List<Color[]> Rows = new List<Color[]>();
        }

        /// <summary>
        /// Swap folder name to its collections, in the order PaletteSwapInstance indexes them; null
        /// until the first Load.
        /// </summary>
        private static Dictionary<string, List<Collection>> swaps;

        /// <summary>
        /// Reads every swap again.
        /// </summary>
        public static void Load()
        {
            swaps = new Dictionary<string, List<Collection>>();
            // Cached copies were baked from the previous palette data, so they are dropped with
            // it.
            TextureEffects.Clear();
            string root = Path.Combine(BaseGame.GraphicsPath, FOLDER);
            // Leaves an empty dictionary rather than null, so GetCollections does not retry the
            // load on every call.
            if (!Directory.Exists(root) || Renderer.StaticGraphicsDevice == null)
                return;
            foreach (string folder in Directory.GetDirectories(root))
            {
                List<KeyValuePair<int, Collection>> collections = new List<KeyValuePair<int, Collection>>();
                foreach (string file in Directory.GetFiles(folder, "*.png"))
                {
                    string fileName = Path.GetFileNameWithoutExtension(file);
                    // The file's number sets its order: "2_Hair" gives index 2 and name "Hair". A
                    // name with no '_', or a prefix that is not a number ("x_Eyes"), gets
                    // int.MaxValue, so it sorts after the numbered ones.
                    int split = fileName.IndexOf('_');
                    int index;
                    if (split < 0 || !int.TryParse(fileName.Substring(0, split), out index))
                        index = int.MaxValue;
                    Collection collection = new Collection { Name = split < 0 ? fileName : fileName.Substring(split + 1) };
                    Texture2D image;
                    using (FileStream stream = File.OpenRead(file))
                        image = Texture2D.FromStream(Renderer.StaticGraphicsDevice, stream);
                    Color[] pixels = new Color[image.Width * image.Height];
                    image.GetData(pixels);
                    for (int y = 0; y < image.Height; y++)
                        collection.Rows.Add(pixels.Skip(y * image.Width).Take(image.Width).TakeWhile(c => c.A > 0).ToArray());
                    image.Dispose();
                    collections.Add(new KeyValuePair<int, Collection>(index, collection));
                }
                // Collections are indexed by their place in this sorted list, not by the number in
                // the file name: 0_Skin and 2_Hair become 0 and 1.
                swaps[Path.GetFileName(folder)] = collections.OrderBy(c => c.Key).ThenBy(c => c.Value.Name).Select(c => c.Value).ToList();
            }
        }

        internal static List<Collection> GetCollections(string name)
        {
            if (swaps == null)
                Load();
            List<Collection> collections;
            // A null or unknown name gives a new empty list each time, so callers see a count of
            // 0.
            return name != null && swaps.TryGetValue(name, out collections) ? collections : new List<Collection>();
        }

        public static bool DoesPaletteSwapExist(string name)
        {
            return GetCollections(name).Count > 0;
        }

        public static int GetCollectionCount(string name)
        {
            return GetCollections(name).Count;
        }

        /// <summary>
        /// How many rows a collection has, its original colours (row 0) included.
        /// </summary>
        public static int GetCollectionRowsLength(string name, int collection)
        {
            List<Collection> collections = GetCollections(name);
            // Out-of-range collection numbers give 0 rather than throwing.
            return collection >= 0 && collection < collections.Count ? collections[collection].Rows.Count : 0;
        }
    }

    /// <summary>
    /// A choice of row for each collection of a palette swap. Row 0 keeps the original colours, so
    /// the swap is Active only when some collection has another row.
    /// </summary>
    public class PaletteSwapInstance
    {
        public string Name { get; private set; }
        private int[] rows;

        public PaletteSwapInstance(string name)
        {
            Name = name;
            // All rows start at 0, the original colours, so a new instance is not Active.
            rows = new int[PaletteSwapperManager.GetCollectionCount(name)];
        }

        public bool Active
        {
            get { return rows.Any(r => r != 0); }
        }

        public PaletteSwapInstance Set(int collection, int row)
        {
            if (collection >= 0)
            {
                // A collection past the end grows the array. The row number itself is not checked
                // here; Apply skips rows that do not exist.
                if (collection >= rows.Length)
                    Array.Resize(ref rows, collection + 1);
                rows[collection] = row;
            }
            return this;
        }

        public PaletteSwapInstance Set(string collection, int row)
        {
            // An unknown collection name makes FindIndex return -1, which Set ignores.
            return Set(PaletteSwapperManager.GetCollections(Name).FindIndex(c => c.Name == collection), row);
        }

        public int Get(int collection)
        {
            return collection >= 0 && collection < rows.Length ? rows[collection] : 0;
        }

        public int GetCollectionRowsLength(int collection)
        {
            return PaletteSwapperManager.GetCollectionRowsLength(Name, collection);
        }

        public int GetCollectionRowsLength(string collection)
        {
            return GetCollectionRowsLength(PaletteSwapperManager.GetCollections(Name).FindIndex(c => c.Name == collection));
        }

        /// <summary>
        /// The texture with this swap's colours put in.
        /// </summary>
        public Texture2D Apply(Texture2D texture)
        {
            if (texture == null || !Active)
                return texture;
            List<PaletteSwapperManager.Collection> collections = PaletteSwapperManager.GetCollections(Name);
            // The cache key names the swap and each chosen row, for example "Player|0|2", so each
            // combination of rows gets its own copy of the texture.
            StringBuilder key = new StringBuilder(Name);
            Dictionary<Color, Color> map = new Dictionary<Color, Color>();
            for (int i = 0; i < rows.Length && i < collections.Count; i++)
            {
                key.Append('|').Append(rows[i]);
                // Row 0 maps colours to themselves and rows past the end do not exist, so both add
                // nothing to the map.
                if (rows[i] <= 0 || rows[i] >= collections[i].Rows.Count)
                    continue;
                Color[] from = collections[i].Rows[0];
                Color[] to = collections[i].Rows[rows[i]];
                // Pairs colours by position up to the shorter row. A colour that appears in
                // several collections takes the mapping of the later collection.
                for (int c = 0; c < from.Length && c < to.Length; c++)
                    map[from[c]] = to[c];
            }
            if (map.Count == 0)
                return texture;
            // Only fully opaque pixels are swapped, so edge pixels with partial alpha keep their
            // colour.
            return TextureEffects.Get(texture, key.ToString(), pixel => { Color swapped; return pixel.A == 255 && map.TryGetValue(pixel, out swapped) ? swapped : pixel; });
        }
    }

    /// <summary>
    /// Recoloured copies of textures (palette swaps, silhouettes), made once per texture and kind.
    /// </summary>
    public static class TextureEffects
    {
        private const string SOLID = "solid";
        /// <summary>
        /// Source texture, then effect key, to the recoloured copy.
        /// </summary>
        private static Dictionary<Texture2D, Dictionary<string, Texture2D>> copies = new Dictionary<Texture2D, Dictionary<string, Texture2D>>();

        public static Texture2D Get(Texture2D texture, string key, Func<Color, Color> recolour)
        {
            Dictionary<string, Texture2D> forTexture;
            if (!copies.TryGetValue(texture, out forTexture))
            {
                forTexture = new Dictionary<string, Texture2D>();
                copies[texture] = forTexture;
            }
            Texture2D copy;
            // The recolour function runs only on the first request for a key, so the key must
            // capture everything the function depends on.
            if (!forTexture.TryGetValue(key, out copy))
            {
                Color[] pixels = new Color[texture.Width * texture.Height];
                texture.GetData(pixels);
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = recolour(pixels[i]);
                copy = new Texture2D(texture.GraphicsDevice, texture.Width, texture.Height);
                copy.SetData(pixels);
                forTexture[key] = copy;
            }
            return copy;
        }

        /// <summary>
        /// The texture with every pixel white at its own opacity.
        /// </summary>
        public static Texture2D GetSolid(Texture2D texture)
        {
            // Gives each pixel the value of its own alpha in all four channels, which is white at
            // the pixel's opacity.
            return texture == null ? null : Get(texture, SOLID, pixel => new Color(pixel.A, pixel.A, pixel.A, pixel.A));
        }

        public static void Clear()
        {
            copies.Clear();
        }
    }
}
