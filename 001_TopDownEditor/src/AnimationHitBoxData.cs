/*
 * Keeps one collision component per sprite index, draws the current sprite's component as a debug
 * overlay and writes all entries to the file named by AnimationHitBoxEditor.GetHBFilename. Each
 * entry is saved as a "Sprite|index" line followed by whatever the component's Save writes.
 * AnimationHitBoxEditor.LoadAnimHitboxData reads that same layout back.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor
{
    public class AnimationHitBoxData
    {
        /// <summary>
        /// Keyed by sprite index. A key can map to null after AddCollision.
        /// </summary>
        private Dictionary<int, Component_Collision> animationFrameHitBox = new Dictionary<int, Component_Collision>();

        public AnimationHitBoxData() { }
        internal void Draw(BaseGame game, int currentSprite, Rectangle location, bool flipHorizontal)
        {
            if (animationFrameHitBox.ContainsKey(currentSprite))
            {
                // The stored component is re-initialised at the given rectangle, with flip flag 1
                // or 0, before every draw. One component can therefore be drawn at different
                // places in the same frame.
                this.animationFrameHitBox[currentSprite].Init(location, flipHorizontal ? (byte)1 : (byte)0);
                this.animationFrameHitBox[currentSprite].DrawDebug(game);
            }
        }

        public bool Contains(int sprite)
        {
            return animationFrameHitBox.ContainsKey(sprite);
        }

        internal void AddCollision(int sprite)
        {
            animationFrameHitBox.Add(sprite, (Component_Collision)null);
        }

        internal Component_Collision GetCollision(int sprite)
        {
            if(animationFrameHitBox.ContainsKey(sprite))
            {
                return animationFrameHitBox[sprite];
            }

            // A missing sprite yields a new Component_Collision that is not stored. Edits to it
            // persist only once SetCollision stores it.
            return new Component_Collision();
        }

        /// <summary>
        /// Adds the key if it is absent and otherwise overwrites, so each sprite holds at most one
        /// collision.
        /// </summary>
        internal void SetCollision(int sprite, Component_Collision value)
        {
            if (!animationFrameHitBox.ContainsKey(sprite))
            {
                animationFrameHitBox.Add(sprite, (Component_Collision)null);
            }

            animationFrameHitBox[sprite] = value;
        }

        internal void SaveData()
        {
            //now save this data to a file
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(AnimationHitBoxEditor.GetHBFilename()))
            {
                foreach (KeyValuePair<int, Component_Collision> pair in animationFrameHitBox)
                {
                    file.WriteLine("Sprite" + "|" + pair.Key);
                    pair.Value.Save(file);
                }
            }
        }

        internal void RemoveCollision(int sprite)
        {
            if(animationFrameHitBox.ContainsKey(sprite))
            {
                animationFrameHitBox.Remove(sprite);
            }
        }

    }
}
