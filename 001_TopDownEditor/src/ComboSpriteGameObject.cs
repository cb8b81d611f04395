/*
 * Places one entry of the shared combo sprite list on the map as a game object, identified only by
 * its index into BaseGame.comboSpriteData.comboSprites. Init sizes the object to that sprite, and
 * Draw moves the shared sprite to the object's location just before drawing it. The object is
 * never saved and does nothing per frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ComboSpriteGameObject : ScriptableGameObject
    {
        /// <summary>
        /// Index into BaseGame.comboSpriteData.comboSprites; Init and Draw both check it against
        /// the list before using it.
        /// </summary>
        public int ComboSpriteIdx;
        public ComboSpriteGameObject(){}
        public ComboSpriteGameObject(ComboSpriteGameObject existing)
        {
           Copy(existing);
           ComboSpriteIdx = existing.ComboSpriteIdx;
        }
        public override void Init()
        {
            base.Init();
            // The size comes from the sprite only when the index is below the list's count;
            // otherwise Location keeps the size it already had.
            if (BaseGame.comboSpriteData.comboSprites.Count > ComboSpriteIdx)
            {
                Location.Size = BaseGame.comboSpriteData.comboSprites[ComboSpriteIdx].GetSize();
            }
        }
        public override bool EquivalentTo(object obj)
        {
            ComboSpriteGameObject other = obj as ComboSpriteGameObject;
            return other != null && base.EquivalentTo(obj) && ComboSpriteIdx == other.ComboSpriteIdx; 
        }
        internal override bool ShouldSave()
        {
            return false;
        }
        public override void Draw(BaseGame game)
        {
            if (ComboSpriteIdx >= 0 && ComboSpriteIdx < BaseGame.comboSpriteData.comboSprites.Count)
            {
                // One sprite entry can serve many objects with the same index, so its position is
                // set to this object's location on every draw, right before it renders.
                BaseGame.comboSpriteData.comboSprites[ComboSpriteIdx].SetActualPosition(Location.Location);
                BaseGame.comboSpriteData.comboSprites[ComboSpriteIdx].Draw(game);
            }
        }
        public override void Update()
        {
           
        }
        internal override string GetObjectInfo()
        {
            return "Combo-" + ComboSpriteIdx;
        }
        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
