using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// Order matters: CURRENT_SEASON stores these values plus one. SPRING is stored as 1 and NONE
    /// as 5.
    /// </summary>
    public enum SeasonEnum
    {
        SPRING,
        SUMMER,
        AUTUMN,
        WINTER,
        NONE
    }

    /// <summary>
    /// Bit flags, so one sprite can allow several seasons. For example, SPRING | WINTER = 9.
    /// </summary>
    [Flags]
    public enum SeasonValidity
    {
        /// <summary>
        /// No valid times for spawning this, typically in instance where the sprites should only be seen when tagged
        /// </summary>
        NONE = 0,
        /// <summary>
        /// The sprite is valid in spring
        /// </summary>
        SPRING = 1,
        /// <summary>
        /// The sprite is valid in summer
        /// </summary>
        SUMMER = 2,
        /// <summary>
        /// The sprite is valid in Autumn
        /// </summary>
        AUTUMN = 4,
        /// <summary>
        /// The sprite is valid in Winter
        /// </summary>
        WINTER = 8
    }

    /// <summary>
    /// Texture indices to draw for each season in place of one seasonal sheet. None is used when no
    /// season is set.
    /// </summary>
    public class SeasonTextures
    {
        public int Spring;
        public int Summer;
        public int Autumn;
        public int Winter;
        public int None;

        /// <summary>
        /// CURRENT_SEASON is offset by one from SeasonEnum, so 1 selects Spring. Any value outside
        /// 1..4 falls back to None.
        /// </summary>
        public int GetSeasonTextureIdx()
        {
            switch (SeasonSpriteManager.CURRENT_SEASON)
            {
                case (int)SeasonEnum.SPRING + 1:
                    return Spring;
                case (int)SeasonEnum.SUMMER + 1:
                    return Summer;
                case (int)SeasonEnum.AUTUMN + 1:
                    return Autumn;
                case (int)SeasonEnum.WINTER + 1:
                    return Winter;
                default:
                    return None;
            }
        }

        /// <summary>
        /// Sets the texture for a season numbered as CURRENT_SEASON is (1 spring to 4 winter;
        /// anything else sets None).
        /// </summary>
        public void SetSeasonTextureIdx(int season, int textureIdx)
        {
            switch (season)
            {
                case (int)SeasonEnum.SPRING + 1: Spring = textureIdx; break;
                case (int)SeasonEnum.SUMMER + 1: Summer = textureIdx; break;
                case (int)SeasonEnum.AUTUMN + 1: Autumn = textureIdx; break;
                case (int)SeasonEnum.WINTER + 1: Winter = textureIdx; break;
                default: None = textureIdx; break;
            }
        }
    }

    /// <summary>
    /// Global season state and the lookups that redirect tagged sprites to their season's texture.
    /// </summary>
    public class SeasonSpriteManager
    {
        /// <summary>
        /// We can select a season. For those that are not defaulted to current season may be able to be set to it
        /// </summary>
        public static int CURRENT_SEASON = (int)SeasonEnum.NONE + 1;

        /// <summary>
        /// Maps the texture index of a seasonal sprite sheet to the textures to use for each season.
        /// </summary>
        public static Dictionary<int, SeasonTextures> SeasonToTextureFileIndex = new Dictionary<int, SeasonTextures>();

        /// <summary>
        /// Finds all the sprites that use a seasonal sprite sheet and tags them, then maps each of those sheets (and the water texture)
        /// to its texture for every season.
        /// </summary>
        public static void TagSeasonSprites()
        {
            // Both maps are rebuilt from scratch, so calling this again after the sprite list
            // changes does not leave stale entries.
            SpritesToSeasonTexture = new Dictionary<int, int>();
            SeasonToTextureFileIndex.Clear();
            for (int i = 0; i < BaseGame.allSprites.sprites.Count; ++i)
            {
                // Sprites are tagged by the file path of their sheet. Only the two named sheets
                // take part in season swapping.
                string tempFilePath = BaseGame.backgroundtextures[BaseGame.allSprites.sprites[i].OverallImageIndex].FilePath;
                if (tempFilePath.Contains(@"\Decoration 1.png") || tempFilePath.Contains("Kynseed Tree Parts.png"))
                {
                    // Keyed by position in allSprites, so the same indices must be passed to
                    // DrawSprite.
                    SpritesToSeasonTexture.Add(i, BaseGame.allSprites.sprites[i].OverallImageIndex);
                    // Many sprites share one sheet. Each sheet gets a single SeasonTextures entry.
                    if (!SeasonToTextureFileIndex.ContainsKey(BaseGame.allSprites.sprites[i].OverallImageIndex))
                        SeasonToTextureFileIndex.Add(BaseGame.allSprites.sprites[i].OverallImageIndex, new SeasonTextures());
                }
            }

            foreach (KeyValuePair<int, SeasonTextures> value in SeasonToTextureFileIndex)
            {
                // Decoration sheets swap to a numbered sheet for every season, and None uses the
                // summer sheet. The other sheets keep their own texture for spring and None.
                if (BaseGame.backgroundtextures[value.Key].FilePath.Contains("Deco"))
                {
                    value.Value.Spring = BaseGame.GetBackgroundTextureIndex("Decoration 1");
                    value.Value.Summer = BaseGame.GetBackgroundTextureIndex("Decoration 2");
                    value.Value.Autumn = BaseGame.GetBackgroundTextureIndex("Decoration 3");
                    value.Value.Winter = BaseGame.GetBackgroundTextureIndex("Decoration 4");
                    value.Value.None = BaseGame.GetBackgroundTextureIndex("Decoration 2");
                }
                else
                {
                    value.Value.Spring = value.Key;
                    value.Value.Summer = BaseGame.GetBackgroundTextureIndex("Kynseed Tree Parts 2");
                    value.Value.Autumn = BaseGame.GetBackgroundTextureIndex("Kynseed Tree Parts 3");
                    value.Value.Winter = BaseGame.GetBackgroundTextureIndex("Kynseed Tree Parts 4");
                    value.Value.None = value.Key;
                }
            }

            // Expanded sprites cut from a seasonal sheet are tagged the same way.
            ExpandedSpritesToSeasonTexture = new Dictionary<int, int>();
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; ++i)
            {
                Sprite sprite = BaseGame.allSprites.expandedSprites[i];
                int sheet = sprite.OverallImageIndex == -1 ? sprite.SourceImageIndex : sprite.OverallImageIndex;
                if (SeasonToTextureFileIndex.ContainsKey(sheet))
                    ExpandedSpritesToSeasonTexture.Add(i, sheet);
            }

            // Water is added whether or not any sprite uses it. Its None texture is the summer
            // one, "Water 2".
            SeasonToTextureFileIndex.Add(BaseGame.GetBackgroundTextureIndex("Water"),
                                                new SeasonTextures()
                                                {
                                                    None = BaseGame.GetBackgroundTextureIndex("Water 2"),
                                                    Spring = BaseGame.GetBackgroundTextureIndex("Water"),
                                                    Summer = BaseGame.GetBackgroundTextureIndex("Water 2"),
                                                    Autumn = BaseGame.GetBackgroundTextureIndex("Water 3"),
                                                    Winter = BaseGame.GetBackgroundTextureIndex("Water 4")
                                                });
        }

        /// <summary>
        /// Undoes the plus-one offset. The default value 5 becomes SeasonEnum.NONE.
        /// </summary>
        public static SeasonEnum SeasonAsEnum { get { return GetSeason != null ? GetSeason() : (SeasonEnum)(CURRENT_SEASON - 1); } }

        /// <summary>
        /// When set, SeasonAsEnum asks it for the season (a preview game's, say) instead of using
        /// CURRENT_SEASON.
        /// </summary>
        public static Func<SeasonEnum> GetSeason;

        /// <summary>
        /// Gives a texture an entry of its own for every season, if it has none yet; the season
        /// editor then changes them.
        /// </summary>
        public static void AddTextureForSeason(int textureIdx)
        {
            if (!SeasonToTextureFileIndex.ContainsKey(textureIdx))
                SeasonToTextureFileIndex.Add(textureIdx, new SeasonTextures() { Spring = textureIdx, Summer = textureIdx, Autumn = textureIdx, Winter = textureIdx, None = textureIdx });
        }

        /// <summary>
        /// Sets or clears one season's flag in a SeasonValidity mask.
        /// </summary>
        public static void AdjustSeasonMask(ref int seasonUse, SeasonValidity season, bool valid)
        {
            if (valid)
                seasonUse |= (int)season;
            else
                seasonUse &= ~(int)season;
        }

        /// <summary>
        /// Writes the season setup to SeasonTextures.txt in the data folder, one sheet a line:
        /// "sheet|spring|summer|autumn|winter|none", by file name, since texture indices change
        /// with what is loaded.
        /// </summary>
        public static void SaveSeasonTextureList()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(BaseGame.DataPath, "SeasonTextures.txt")))
            {
                foreach (KeyValuePair<int, SeasonTextures> entry in SeasonToTextureFileIndex)
                {
                    SeasonTextures t = entry.Value;
                    writer.WriteLine(string.Join("|", new[] { entry.Key, t.Spring, t.Summer, t.Autumn, t.Winter, t.None }.Select(i => BaseGame.GetTexture(i).FileName)));
                }
            }
        }

        /// <summary>
        /// Look up the sprite from the "Tag" list that store the initial sprite texture and its source rectangle change based upon season to get the correct texture
        /// </summary>
        /// <param name="spriteIdx">The tagged sprite in its current scene (May need to uplift the index)</param>
        /// <param name="game">The game to draw from</param>
        /// <param name="destination">Where to draw the rect</param>
        /// <param name="white">The hue to hot swap</param>
        /// <param name="horizontalFlip">Should this be flipped</param>
        public static void DrawSprite(BaseGame game, int spriteIdx, Rectangle destination, Color white, bool horizontalFlip)
        {
            // Only tagged sprites may be passed here; both dictionary lookups need an entry for
            // the index. The white parameter is not applied, and the sprite is always drawn with
            // Color.White.
            game.DrawBackgroundTexture(SeasonToTextureFileIndex[SpritesToSeasonTexture[spriteIdx] ].GetSeasonTextureIdx(), destination, BaseGame.allSprites.sprites[spriteIdx].sourcerect, Color.White, horizontalFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
        }

        /// <summary>
        /// Repeated for byte flip.
        /// </summary>
        public static void DrawSprite(BaseGame game, int spriteIdx, Rectangle destination, Color white, byte flip)
        {
            // Same lookup as the bool overload; the flip byte is the draw call's SpriteEffects bits.
            game.DrawBackgroundTexture(SeasonToTextureFileIndex[SpritesToSeasonTexture[spriteIdx]].GetSeasonTextureIdx(), destination, BaseGame.allSprites.sprites[spriteIdx].sourcerect, Color.White, (SpriteEffects)flip);
        }

        /// <summary>
        /// Use the bitwise converstion system for deciding when a sprite shouldn't appear
        /// </summary>
        /// <param name="seasonUse">The sprite's valid season system</param>
        /// <returns>Is the object valid in season.</returns>
        public static bool IsSeasonValidToDraw(int seasonUse)
        {
            // With no season selected, every sprite is drawn, even one whose validity is NONE (0).
            switch (SeasonAsEnum)
            {
                case SeasonEnum.SPRING:
                    return ((SeasonValidity)seasonUse).HasFlag(SeasonValidity.SPRING);
                case SeasonEnum.SUMMER:
                    return ((SeasonValidity)seasonUse).HasFlag(SeasonValidity.SUMMER);
                case SeasonEnum.AUTUMN:
                    return ((SeasonValidity)seasonUse).HasFlag(SeasonValidity.AUTUMN);
                case SeasonEnum.WINTER:
                    return ((SeasonValidity)seasonUse).HasFlag(SeasonValidity.WINTER);
                default:
                // The default label shares the NONE branch, so an out-of-range CURRENT_SEASON also
                // draws everything.
                case SeasonEnum.NONE:
                    return true;
            }
        }

        /// <summary>
        /// The tagged sprites and the texture index of the sprite sheet each one uses
        /// </summary>
        public static Dictionary<int, int> SpritesToSeasonTexture;

        /// <summary>
        /// As SpritesToSeasonTexture, for the expanded sprites.
        /// </summary>
        public static Dictionary<int, int> ExpandedSpritesToSeasonTexture = new Dictionary<int, int>();
    }
}
