/*
 * Provides an editor mode for the list of per-specialisation sprites on a prefab's shop component.
 * DrawOverlay lays the entries out in wrapping rows beside the object and records which one the
 * mouse is over. The following Update reads that index, either to open the sprite list editor or
 * to step the entry's specialisation type with the mouse wheel. When a sprite is chosen there, the
 * callback registered at click time writes it into the entry remembered in settingSpriteIdx. Key
 * presses append an entry, or replace the list with one of three fixed three-entry presets.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor;

internal class EditPrefabShopSpecialisePanel: EditorMode
{
    ScriptableGameObject objectToEdit;
    /// <summary>
    /// Read through objectToEdit on every access, so it is only usable between Setup and Cleanup.
    /// </summary>
    Component_ShopSpecialisation shop => objectToEdit.shopComp;
    bool lastgameinfomode;
    /// <summary>
    /// Entry index captured when the sprite list editor is opened. ChosenSpriteForShop writes to
    /// this entry later, after mouseover may have changed.
    /// </summary>
    int settingSpriteIdx = -1;
    /// <summary>
    /// Set by DrawOverlay and read by the next Update; -1 when no entry sprite is under the mouse.
    /// </summary>
    int mouseover = -1;

    internal void Setup(ScriptableGameObject prefabGameObject)
    {
        objectToEdit = prefabGameObject;

        IsMainViewVisible = false;
        lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
        GameStateGameModeEditor.ShowDebugGameInfoStuff = false;
        // Clears any callback left by another panel, so a sprite choice is not routed there before
        // this panel registers its own on a click.
        GameStateGameModeEditor.returnFromSpriteEditorAction = null;
    }

    private void ChosenSpriteForShop(int newSprite)
    {
        // Runs as the sprite editor's return action and relies on settingSpriteIdx from the click
        // that opened that editor.
        shop.sprites[settingSpriteIdx].Sprite = newSprite;
    }

    internal override void Cleanup()
    {
        Finished = false;
        GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
        objectToEdit = null;
    }

    public override void Update()
    {
        if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
        {
            Finished = true;
        }

        if (mouseover != -1)
        {
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                BaseGame.ToggleSpriteListEditorMode();
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(shop.sprites[mouseover].Sprite);
                BaseGame.spriteListEditor.SetPurpose("Choose sprite for " + (ShopSpecialisation)shop.sprites[mouseover].ShopSpecialisationType);
                GameStateGameModeEditor.returnFromSpriteEditorAction = ChosenSpriteForShop;
                settingSpriteIdx = mouseover;
            }

            // Moves one step per frame whenever the wheel difference is nonzero, whatever its
            // size. The number is cast to ShopSpecialisation for display.
            if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                shop.sprites[mouseover].ShopSpecialisationType++;
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                shop.sprites[mouseover].ShopSpecialisationType--;
            }
        }

        if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemPlus))
        {
            // A new entry starts with the object's current sprite and the default type value.
            shop.sprites.Add(new ShopSpecialisationSprite() { Sprite = objectToEdit.GetSprite() });
        } 
        
        // A, B and G each replace the whole list with three entries that use fixed type values and
        // the object's current sprite.
        if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.A))
        {
            shop.sprites.Clear();
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 5, Sprite = objectToEdit.GetSprite() });
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 6, Sprite = objectToEdit.GetSprite() });
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 4, Sprite = objectToEdit.GetSprite() });
        }

        if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.B))
        {
            shop.sprites.Clear();
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 8, Sprite = objectToEdit.GetSprite() });
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 9, Sprite = objectToEdit.GetSprite() });
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 7, Sprite = objectToEdit.GetSprite() });
        }

        if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.G))
        {
            shop.sprites.Clear();
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 2, Sprite = objectToEdit.GetSprite() });
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 1, Sprite = objectToEdit.GetSprite() });
            shop.sprites.Add(new ShopSpecialisationSprite() { ShopSpecialisationType = 3, Sprite = objectToEdit.GetSprite() });
        }
    }

    internal override void DrawOverlay(BaseGame game)
    {
        game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
        if (objectToEdit != null)
        {
            // Places the object at a fixed spot so the entry layout below can be measured from it.
            objectToEdit.Location.Location = new Point(100, 100);
            objectToEdit.DrawEditor(game);
        }

        if (shop != null)
        {
            // Entries start 50 pixels right of the object and step by the object's width plus 50.
            // When the next entry would pass the window edge, the row wraps to x 100 and moves
            // down by the object's height plus 50. For example, a 64-wide object puts entries at x
            // 214, 328, 442 and so on.
            Point drawPos = new Point(100 + objectToEdit.Location.Width + 50, 100);
            mouseover = -1;
            for (int i = 0; i < shop.sprites.Count; ++i)
            {
                game.DrawStyledString(((ShopSpecialisation)shop.sprites[i].ShopSpecialisationType).ToString(), drawPos.ToVector2() + new Vector2(0, -30), TextStyleEnum.Default);

                if (UI_Helpers.DrawSpriteIsMouseOver(game, shop.sprites[i].Sprite, drawPos))
                {
                    mouseover = i;
                    // The outline spans twice the sprite's source size, measured from drawPos.
                    game.DrawRectOutline(Color.Gold, new Rectangle(drawPos, (BaseGame.allSprites.sprites[shop.sprites[i].Sprite].sourceSize * new Point(2))));
                }

                drawPos.X += objectToEdit.Location.Width + 50;
                if (drawPos.X + objectToEdit.Location.Width > BaseGame.GameWindowWidth)
                {
                    drawPos.X = 100;
                    drawPos.Y += objectToEdit.Location.Height + 50;
                }
            }
        }
    }
}
