using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// Which list an indexed sprite comes from.
    /// </summary>
    public enum SpriteTypes
    {
        /// <summary>BaseGame.allSprites.sprites, the hand-made sprite list.</summary>
        Standard,
        /// <summary>BaseGame.allSprites.expandedSprites, the sprites cut from compact sheets (items, characters).</summary>
        Expanded,
        /// <summary>A whole background texture by its index, drawn at its own size.</summary>
        NoScale,
    }

    /// <summary>
    /// Named sprite sheets. A group such as "Combat/UI" is the texture Graphics/Combat/UI.png with
    /// its frames listed in Graphics/Combat/UI.json (TexturePacker's JSON, hash or array form:
    /// "frames" with "frame", "spriteSourceSize" and "sourceSize" per frame name, the ".png" of a
    /// name dropped). A sheet whose texture is missing is a blank placeholder: every name asked of
    /// it is a blank frame, so the game runs without its art. Indexed sprites are read from the
    /// sprite lists (SpriteTypes).
    /// </summary>
    public static class SpriteSheets
    {
        public const string JSON_EXTENSION = ".json";
        private const int PLACEHOLDER_SIZE = 16;

        /// <summary>
        /// Every group's frames by name; asking for a group loads it.
        /// </summary>
        public class SpriteGroups : Dictionary<string, Dictionary<string, SpriteFrame>>
        {
            public new Dictionary<string, SpriteFrame> this[string group]
            {
                get { return GetGroup(group); }
            }
        }

        public static SpriteGroups SpritesByName = new SpriteGroups();

        private static Dictionary<string, Texture2D> sheetTextures = new Dictionary<string, Texture2D>();
        private static Dictionary<string, SpriteFrame> placeholderFrames = new Dictionary<string, SpriteFrame>();
        private static Dictionary<long, SpriteFrame> indexedFrames = new Dictionary<long, SpriteFrame>();
        private static HashSet<string> missingSheets = new HashSet<string>();
        private static Texture2D placeholder;

        /// <summary>
        /// A transparent texture standing in for missing art.
        /// </summary>
        public static Texture2D Placeholder
        {
            get
            {
                if (placeholder == null && Renderer.StaticGraphicsDevice != null)
                {
                    placeholder = new Texture2D(Renderer.StaticGraphicsDevice, PLACEHOLDER_SIZE, PLACEHOLDER_SIZE);
                    placeholder.SetData(new Color[PLACEHOLDER_SIZE * PLACEHOLDER_SIZE]);
                }
                return placeholder;
            }
        }

        private static string GetSheetPath(string group)
        {
            string name = group.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? group.Substring(0, group.Length - 4) : group;
            return Path.Combine(BaseGame.GraphicsPath, name.Replace('\\', '/'));
        }

        /// <summary>
        /// Loads a group on first use; returns its frames (empty when the sheet is missing).
        /// </summary>
        private static Dictionary<string, SpriteFrame> GetGroup(string group)
        {
            Dictionary<string, SpriteFrame> frames;
            if (SpritesByName.TryGetValue(group, out frames))
                return frames;

            frames = new Dictionary<string, SpriteFrame>();
            // Before the graphics device exists nothing can load; the group is tried again later.
            if (Renderer.StaticGraphicsDevice == null)
                return frames;
            SpritesByName.Add(group, frames);

            string path = GetSheetPath(group);
            Texture2D texture = LoadTexture(path + ".png");
            if (texture == null)
            {
                missingSheets.Add(group);
                return frames;
            }
            sheetTextures[group] = texture;

            if (File.Exists(path + JSON_EXTENSION))
            {
                JToken framesToken = JObject.Parse(File.ReadAllText(path + JSON_EXTENSION))["frames"];
                IEnumerable<JToken> entries = framesToken is JArray ? framesToken.Children() : framesToken.Children<JProperty>().Select(p => { JObject o = (JObject)p.Value.DeepClone(); o["filename"] = p.Name; return (JToken)o; });
                foreach (JToken entry in entries)
                {
                    string name = (string)entry["filename"];
                    if (name.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                        name = name.Substring(0, name.Length - 4);
                    JToken f = entry["frame"];
                    JToken s = entry["spriteSourceSize"];
                    JToken size = entry["sourceSize"];
                    Rectangle frame = new Rectangle((int)f["x"], (int)f["y"], (int)f["w"], (int)f["h"]);
                    frames[name] = new SpriteFrame(group, name, frame,
                        size != null ? new Point((int)size["w"], (int)size["h"]) : frame.Size,
                        s != null ? new Point((int)s["x"], (int)s["y"]) : Point.Zero);
                }
            }
            else
            {
                // A texture without a frame list is one frame named after the sheet.
                string name = Path.GetFileName(path);
                frames[name] = new SpriteFrame(group, name, texture.Bounds, texture.Bounds.Size, Point.Zero);
            }
            return frames;
        }

        private static Texture2D LoadTexture(string file)
        {
            if (!File.Exists(file) || Renderer.StaticGraphicsDevice == null)
                return null;
            using (FileStream stream = File.OpenRead(file))
            {
                return Texture2D.FromStream(Renderer.StaticGraphicsDevice, stream);
            }
        }

        internal static Texture2D GetSheetTexture(string group)
        {
            Texture2D texture;
            if (group != null && sheetTextures.TryGetValue(group, out texture))
                return texture;
            return Placeholder;
        }

        public static bool HasSpriteFrame(string group, string name)
        {
            return GetGroup(group).ContainsKey(name);
        }

        /// <summary>
        /// The named frame. A name the sheet lacks gives null when nullIfMissing, otherwise a blank
        /// frame (and null when the sheet exists but lacks the name).
        /// </summary>
        public static SpriteFrame GetSpriteFrame(string group, string name, bool nullIfMissing = false)
        {
            SpriteFrame frame;
            if (GetGroup(group).TryGetValue(name, out frame))
                return frame;
            if (nullIfMissing || !(missingSheets.Contains(group) || Renderer.StaticGraphicsDevice == null))
                return null;
            string key = group + "/" + name;
            if (!placeholderFrames.TryGetValue(key, out frame))
            {
                frame = new SpriteFrame(group, name, new Rectangle(0, 0, PLACEHOLDER_SIZE, PLACEHOLDER_SIZE), new Point(PLACEHOLDER_SIZE), Point.Zero);
                placeholderFrames[key] = frame;
            }
            return frame;
        }

        /// <summary>
        /// The frames of an animation: name_0, name_1, ... (or the single frame called name).
        /// </summary>
        internal static List<SpriteFrame> GetAnimationFrames(string group, string name)
        {
            Dictionary<string, SpriteFrame> frames = GetGroup(group);
            List<KeyValuePair<int, SpriteFrame>> numbered = new List<KeyValuePair<int, SpriteFrame>>();
            string prefix = name + "_";
            foreach (KeyValuePair<string, SpriteFrame> kvp in frames)
            {
                int number;
                if (kvp.Key.StartsWith(prefix) && int.TryParse(kvp.Key.Substring(prefix.Length), out number))
                    numbered.Add(new KeyValuePair<int, SpriteFrame>(number, kvp.Value));
            }
            List<SpriteFrame> result = numbered.OrderBy(k => k.Key).Select(k => k.Value).ToList();
            if (result.Count == 0)
            {
                SpriteFrame single = GetSpriteFrame(group, name) ?? GetSpriteFrame(group, name + "_0");
                if (single != null)
                    result.Add(single);
            }
            return result;
        }

        private static Sprite GetListSprite(int index, SpriteTypes type)
        {
            if (BaseGame.allSprites == null || index < 0)
                return null;
            List<Sprite> list = type == SpriteTypes.Expanded ? BaseGame.allSprites.expandedSprites : BaseGame.allSprites.sprites;
            return list != null && index < list.Count ? list[index] : null;
        }

        public static bool HasSpriteFrame(int index, SpriteTypes type)
        {
            if (type == SpriteTypes.NoScale)
                return index >= 0 && index < BaseGame.BackgroundTextureCount;
            Sprite sprite = GetListSprite(index, type);
            return sprite != null && !sprite.Dead;
        }

        /// <summary>
        /// The frame of an indexed sprite; a blank frame when the index has none.
        /// </summary>
        public static SpriteFrame GetSpriteFrame(int index, SpriteTypes type)
        {
            long key = ((long)type << 32) | (uint)index;
            SpriteFrame frame;
            if (indexedFrames.TryGetValue(key, out frame))
                return frame;

            if (type == SpriteTypes.NoScale && HasSpriteFrame(index, type))
            {
                AutoReloadedTexture2D texture = BaseGame.GetTexture(index);
                frame = new SpriteFrame(texture, index.ToString(), null);
            }
            else
            {
                Sprite sprite = GetListSprite(index, type);
                if (sprite == null)
                    return GetSpriteFrame(type.ToString(), index.ToString());
                int textureIndex = sprite.OverallImageIndex == -1 ? sprite.SourceImageIndex : sprite.OverallImageIndex;
                AutoReloadedTexture2D texture = textureIndex >= 0 && textureIndex < BaseGame.BackgroundTextureCount ? BaseGame.GetTexture(textureIndex) : null;
                frame = new SpriteFrame(texture, index.ToString(), sprite.sourcerect);
                frame.DefaultOrigin = sprite.Origin;
            }
            indexedFrames[key] = frame;
            return frame;
        }

        public static Rectangle GetSource(string group, string name)
        {
            SpriteFrame frame = GetSpriteFrame(group, name);
            return frame != null ? frame.Frame : Rectangle.Empty;
        }

        public static Rectangle GetSource(int index, SpriteTypes type = SpriteTypes.Standard)
        {
            return GetSpriteFrame(index, type).Frame;
        }

        public static void DrawFrame(string group, string name, Rectangle destination, Color color, float rotation = 0, Vector2? origin = null, SpriteEffects effects = SpriteEffects.None,
            bool allOrNothing = false, Rectangle? partial = null, bool partialIsPercent = false, Rectangle? cutRect = null)
        {
            SpriteFrame frame = GetSpriteFrame(group, name);
            if (frame != null)
                frame.Draw(destination, color, rotation, origin ?? Vector2.Zero, effects, allOrNothing, partial, partialIsPercent, cutRect);
        }

        /// <summary>
        /// Draws an indexed sprite. season picks the season's sheet for sprites that have one
        /// (SeasonSpriteManager); NONE keeps the sprite's own sheet.
        /// </summary>
        public static void DrawFrame(int index, SpriteTypes type, Rectangle destination, Color color, float rotation = 0, Vector2? origin = null, SpriteEffects effects = SpriteEffects.None,
            SeasonEnum season = SeasonEnum.NONE, bool allOrNothing = false, Rectangle? partial = null, bool partialIsPercent = false, Rectangle? cutRect = null)
        {
            SpriteFrame frame = GetSpriteFrame(index, type);
            Texture2D seasonTexture = null;
            if (type == SpriteTypes.Standard && season != SeasonEnum.NONE && SeasonSpriteManager.SpritesToSeasonTexture != null && SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(index))
            {
                SeasonTextures textures = SeasonSpriteManager.SeasonToTextureFileIndex[SeasonSpriteManager.SpritesToSeasonTexture[index]];
                int textureIndex = season == SeasonEnum.SPRING ? textures.Spring : season == SeasonEnum.SUMMER ? textures.Summer : season == SeasonEnum.AUTUMN ? textures.Autumn : season == SeasonEnum.WINTER ? textures.Winter : textures.None;
                seasonTexture = BaseGame.GetBackgroundTexture(textureIndex);
            }
            frame.Draw(destination, color, rotation, origin ?? Vector2.Zero, effects, allOrNothing, partial, partialIsPercent, cutRect, seasonTexture);
        }

        /// <summary>
        /// Draws a named frame at a position with a scale, placed by an origin preset.
        /// </summary>
        public static void BasicDrawFrame(string group, string name, Vector2 position, SpriteBatch spriteBatch, Color color, float rotation, Vector2 scale, SpriteEffects effects, NewSprite.Origins origin)
        {
            SpriteFrame frame = GetSpriteFrame(group, name);
            if (frame != null)
                frame.Draw(position, spriteBatch, color, rotation, NewSprite.GetOrigin(origin, frame.SourceSize), scale, effects);
        }

        public static void Draw(Texture2D texture, Rectangle destination, Color color)
        {
            Renderer.StaticSpriteBatch.Draw(texture, destination, color);
        }

        public static void Draw(Texture2D texture, Rectangle source, Rectangle destination, Color color)
        {
            Renderer.StaticSpriteBatch.Draw(texture, destination, source, color);
        }

        /// <summary>
        /// Forgets every loaded sheet so they are read again on next use.
        /// </summary>
        public static void Reload()
        {
            SpritesByName.Clear();
            sheetTextures.Clear();
            placeholderFrames.Clear();
            indexedFrames.Clear();
            missingSheets.Clear();
        }
    }
}
