/*
 * Editor mode that shows the items from LootManager.EAItems matching one FilterForItems value in a
 * near full-screen item box. The bracket keys cycle the filter forward and back. GetFilteredList
 * clears and refills a single list instance and returns that same instance.
 */
namespace TopDownEditor
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework;

    class Editor_Category : EditorMode
    {
        UI_ItemBox box = new UI_ItemBox();

        List<PickupableObject> filteredlist = new List<PickupableObject>();

        /// <summary>
        /// Starts at the enum's zero value, which is also the filter used for the list built in the
        /// constructor.
        /// </summary>
        FilterForItems filter;

        public Editor_Category()
        {
            this.IsMainViewVisible = false;

            box.InitItemBox(GetFilteredList(), new Rectangle(120, 120, BaseGame.GameWindowWidth-240, BaseGame.GameWindowHeight-150),new Rectangle(80, 80, BaseGame.GameWindowWidth-160,BaseGame.GameWindowHeight-160));

        }

        List<PickupableObject> GetFilteredList()
        {
            filteredlist.Clear();
            
            for (int i = 0; i < LootManager.EAItems.Count;i++ )
            {
                if(Component_Inventory.MatchesFilter(LootManager.EAItems[i], filter))
                {
                    filteredlist.Add(LootManager.EAItems[i]);
                }
            }
            return filteredlist;
        }

        public override void Update()
        {
            this.ExitModeCheck();
            
            box.Update();
            if (BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
            {
                // Stepping past the last real value wraps to ANY, because MAX serves only as the
                // upper bound.
                filter = (FilterForItems)(((int)filter) + 1);
                if(filter == FilterForItems.MAX)
                {
                    filter = FilterForItems.ANY;
                }
                GetFilteredList();
            }
            if(BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
            {
                // Going below zero wraps by jumping to MAX and then subtracting one, which lands
                // on the last value before MAX.
                if((int)filter == 0)
                {
                    filter = FilterForItems.MAX;
                }
                filter = (FilterForItems)(((int)filter) - 1);
                GetFilteredList();
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawString(filteredlist.Count + " items for filter " + filter, new Vector2(10, 10), Color.White);
            box.Draw(game);
        }
    }
}
