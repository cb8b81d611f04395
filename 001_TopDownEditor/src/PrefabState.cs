/*
 * Wraps a prefab ID so the editor can draw the prefab and query its sprite, size, season variants
 * and tags. Every method looks the ID up in
 * GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing and works on that entry's
 * fabbedObject. A sprite of -1 means the object has no sprite; the methods then draw nothing,
 * return "UNKNOWN", or return false or null.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class PrefabState : AssetState
    {
        public int PrefabID;

        /// <summary>
        /// Updates the stored object's location before drawing, so the draw happens at the given
        /// point.
        /// </summary>
        internal void Draw(BaseGame game, Microsoft.Xna.Framework.Point location)
        {

            GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.UpdateLocation(location);
            GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Draw(game);

        }

        /// <summary>
        /// Draws only the object's sprite in the given season variant, without touching its
        /// location; nothing is drawn when there is no sprite.
        /// </summary>
        internal void Draw(BaseGame game, Microsoft.Xna.Framework.Point location, int season)
        {

            int sprite = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.GetSprite();
            if(sprite != -1)
            {
                UI_Helpers.DrawSeasonSprite(game, sprite, location, season);
            }
            
        }

        internal int GetHeight()
        {
            return GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Height;
        }

        internal string GetSpriteFilename()
        {
            int sprite = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.GetSprite();

            if (sprite != -1)
            {
                return BaseGame.allSprites.GetFilenameForSprite(sprite, GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.IsSpriteExpanded());
            }

            return "UNKNOWN";
        }

        internal int GetWidth()
        {
            return GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.Location.Width;
        }

        /// <summary>
        /// Expanded and normal sprites keep separate season tables, so the lookup must use the one
        /// matching IsSpriteExpanded.
        /// </summary>
        internal bool HasSeasonVariants()
        {
            int sprite = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.GetSprite();

            if (sprite != -1)
            {
                if (!GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.IsSpriteExpanded())
                {
                    return SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite);
                }
                else
                {
                    return SeasonSpriteManager.ExpandedSpritesToSeasonTexture.ContainsKey(sprite);
                }
            }

            return false;
        }

        /// <summary>
        /// Tags are only read for non-expanded sprites; an expanded sprite counts as having none.
        /// </summary>
        internal bool HasCategories()
        {
            int sprite = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.GetSprite();
            if (!GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.IsSpriteExpanded())
            {
                return sprite != -1 && BaseGame.allSprites.GetTagsForSprite(sprite).Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Returns the tag list only for a non-expanded sprite with at least one tag, and null
        /// rather than an empty list otherwise, so callers must check for null or call
        /// HasCategories first.
        /// </summary>
        internal List<string> GetCategories()
        {
            int sprite = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.GetSprite();
            if (GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[PrefabID].fabbedObject.IsSpriteExpanded())
            {
                return null;
            }

            if(sprite != -1 && BaseGame.allSprites.GetTagsForSprite(sprite).Count > 0)
            {
                return BaseGame.allSprites.GetTagsForSprite(sprite);
            }
            return null;
        }
    }    
}
