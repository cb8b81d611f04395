/*
 * Shows the object grid's filtered contents as a vertical, scrollable list with one row per
 * matched object. UpdateItems detaches every pooled row, then reattaches and fills only as many as
 * the filtered contents need, adding rows to the pool when it runs short so rows are reused across
 * calls. Each ListItem copies the source object's fields into a pickupable it owns and labels it.
 * Selecting a row tells the grid which item is hovered, and clicking a row in Book mode opens that
 * item for reading.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Inventory {
    class InventoryListView : UIElementBase {
        UIScrollableBox scrollable;
        UI_ObjectGrid objectGrid;

        /// <summary>
        /// Pool of rows that only grows; rows beyond the current filtered count stay detached and
        /// invisible until a later call needs them.
        /// </summary>
        List<ListItem> items;

        public InventoryListView(UIElementBase parent, Point offset, UI_ObjectGrid objectGrid) : base(parent, new Rectangle(offset, Point.Zero)) {
            this.objectGrid = objectGrid;
            // The scroll area's width is read from the parent once, here, so a later change to the
            // parent's width does not resize it.
            this.scrollable = new UIScrollableBox(this, new Rectangle(0, 0, parent.Offset.Width + 14, 162), UINineSlice.Types.Invisible, scrollBar: ScrollBar.Styles.Inventory);

            this.items = new List<ListItem>(64);
        }

        /// <summary>
        /// Normal rows only display; Recipe rows swap the sprite for the recipe result's sprite;
        /// Book rows open the book when clicked.
        /// </summary>
        public enum Types {
            Normal,
            Recipe,
            Book,
        }
        /// <summary>
        /// Example: with 3 filtered objects and 5 pooled rows, rows 0 to 2 are reattached at Y 0,
        /// 18 and 36, and rows 3 and 4 stay out of the tree.
        /// </summary>
        public void UpdateItems(Types type) {
            foreach (var item in items) {
                item.Visible = false;
                item.SetParent(null); //Only visible elements should be present in the tree. Also we don't have to hide their children then, which makes animations less finicky.
            }

            for (int i = 0; i < this.objectGrid.FilteredContents.Count; i++) {
                var matchedItem = this.objectGrid.FilteredContents[i];

                if (i >= items.Count) {
                    // A new row is added only when the pool is exactly one short, because i grows
                    // by one each pass, so the pool index always matches i.
                    items.Add(new ListItem(scrollable, objectGrid));
                }

                var item = items[i];
                item.SetParent(scrollable);
                item.Set(matchedItem, type);
                // Each step of 18 matches the row height set in ListItem, so rows stack without
                // gaps or overlap.
                item.Offset.Y = i * 18;
            }
        }

        /// <summary>
        /// One reusable row: an icon copy of a grid object plus a truncated name label, with its
        /// behaviour chosen by the Types value from the last Set call.
        /// </summary>
        class ListItem : UIElementBase {
            Types type;
            UIPickupableObject obj;
            UILabel label;
            UI_ObjectGrid objectGrid;

            public ListItem(UIElementBase parent, UI_ObjectGrid grid) : base(parent, new Rectangle(0, 0, parent.Offset.Width - 16, 18), true) {
                this.obj = new UIPickupableObject(this, new PickupableObject(), true);
                this.obj.Offset.Location = new Point(2, 0);

                this.label = new UILabel(this, "", new Rectangle(24, 0, this.Offset.Width - 16, 16)) { TruncateWithEllipsis = true };
                this.objectGrid = grid;

                // Selecting the row pushes its item ID to the grid's hover state, which keeps the
                // grid and the list pointing at the same item.
                this.Selected += SetGridHovered;
                var feature = this.AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Validate)) as UIFeature_Pressable;
                feature.Clicked += Clicked;
            }

            private void Clicked() {
                // Only Book rows react to a click; the other types ignore it.
                switch (type) {
                    case Types.Book:
                        Screens.Books.Read(obj.PickupableObject.UniqueID);
                        break;
                }
            }

            protected override void Update() {
                // Runs every update, so the label style follows selection without needing any
                // event.
                label.TextStyleEnum = Root.SelectedElement == this ? TextStyleEnum.SelectedNoOutline : TextStyleEnum.UnSelected;
            }

            void SetGridHovered() {
                objectGrid.SetHovered(obj.PickupableObject.UniqueID);
            }

            /// <summary>
            /// Fields are copied into the row's own PickupableObject instead of keeping a reference
            /// to the source, so the row never changes the grid's object.
            /// </summary>
            public void Set(UIPickupableObject obj, Types type) {
                this.type = type;
                //Terribly hacky code, sorry.
                this.obj.PickupableObject.UniqueID = obj.PickupableObject.UniqueID;
                this.obj.PickupableObject.StarRating = obj.PickupableObject.StarRating;
                this.obj.PickupableObject.Count = obj.PickupableObject.Count;
                this.obj.PickupableObject.inGameSpriteIdx = obj.PickupableObject.inGameSpriteIdx;
                this.obj.PickupableObject.Name = obj.PickupableObject.Name;
                this.obj.Color = obj.Color;
                this.obj.DrawStars = false;
                this.obj.DrawQuantity = UIPickupableObject.NumberModes.None;

                if (type == Types.Recipe){
                    var recipe = RecipeManager.FindRecipe(obj.PickupableObject.Name);

                    if (recipe != null) {
                        // When the recipe lookup fails, the sprite index copied above is kept.
                        this.obj.PickupableObject.inGameSpriteIdx = LootManager.FullItemLookup[recipe.result].inGameSpriteIdx;
                    }
                }

                // A source that has a Color gets an empty label; otherwise the label shows the
                // display name.
                if (obj.Color != null) {
                    label.SetText("");
                } else {
                    label.SetText(obj.PickupableObject.DisplayName);
                }

                this.Visible = true;
            }
        }
    }
}
