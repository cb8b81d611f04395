/*
 * Picks a shop object's sprite from the shop's current specialisation by searching a list of
 * specialisation-to-sprite pairs. In the editor, the specialisation chosen in the editor panel is
 * used instead of save data. When no pair matches, the object keeps its own sprite.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class Component_ShopSpecialisation
    {
        public List<ShopSpecialisationSprite> sprites = new List<ShopSpecialisationSprite>();

        internal int GetSpriteForShop(int homeID, int originalSprite)
        {
            int spec = GetSpecialisation(homeID);
            for (int i = 0; i < sprites.Count; i++)
            {
                // When several entries share a type, the first one wins.
                if (sprites[i].ShopSpecialisationType == spec)
                {
                    return sprites[i].Sprite;
                }
            }
            return originalSprite; //default
        }

        private int GetSpecialisation(int homeID)
        {
            if (GameStateGameModeEditor.IsInEditor)
            {
                return (int)PanelMisc.EditorShopSpecialisation;
            }
            var shop = GameStatePlayGame.saveData.GetShopForHomeID(homeID);
            if (shop != null)
            {
                return shop.GetSpecialisationInt();
            }
            // A home with no shop is treated as specialisation 0.
            return 0;
        }
    }

    public class ShopSpecialisationSprite
    {
        [XmlAttribute]
        public int ShopSpecialisationType;

        [XmlAttribute]
        public int Sprite;
    }
}
