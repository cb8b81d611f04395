/*
 * Expandable debug menu entry that holds child items and one highlighted index. When open, it
 * draws its children in a column to its right and uses the same layout to find the item under the
 * mouse. Key input goes to the highlighted child first. Up and down cycle the highlight, with
 * wrap-around, only when that child does not consume them. Left closes the section unless the
 * child is still editing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    public class MenuSection : MenuItem
    {
        /// <summary>
        /// Up, down, right, drawing and mouse lookup depend on this flag. ValueUp and ValueDown
        /// forward to the highlighted child even when it is false.
        /// </summary>
        public bool SectionOpen;
        /// <summary>
        /// Index of the highlighted child, starting at 0. The input methods index the list with it,
        /// so they need at least one child once they reach it.
        /// </summary>
        private int highlightedoption;
        private List<MenuItem> menusubsections = new List<MenuItem>();

        public MenuSection(string name, List<MenuItem> menusubsections)
        {
            this.Name = name;
            // Stores the caller's list itself, not a copy, so later changes to that list show
            // here. Parent is not set on these items, unlike in AddSubsection.
            this.menusubsections = menusubsections;

            if (menusubsections.Count > highlightedoption)
            {
                menusubsections[highlightedoption].Selected = true;
            }

        }

        //Get the mouse over item
        internal override MenuItem GetMouseOverItem(int posx, int posy)
        {
            if (SectionOpen)
            {
                MenuItem temp = base.GetMouseOverItem(posx, posy);
                if (temp != null)
                    return temp;

                // Children sit 5 pixels right of this item, and the column is lifted so it ends at
                // the window bottom. For example, 5 items of height 20 in a 600-pixel window with
                // posy 550 give min(550, 500) = 500. Draw uses the same formula, so hit-testing
                // matches what is drawn.
                int innerposx = posx + MenuItem.position.Width + 5;

                int innerposy = Math.Min(posy, BaseGame.GameWindowHeight - ((menusubsections.Count * MenuItem.position.Height)));
                foreach (MenuItem MI in menusubsections)
                {
                    temp = MI.GetMouseOverItem(innerposx, innerposy);
                    if (temp != null)
                        return temp;

                    innerposy += MenuItem.position.Height;

                }
                return null;


            }
            else
            {
                return base.GetMouseOverItem(posx, posy);
            }
        }

        //Is this section the direct parent of that item
        internal override bool IsChild(MenuItem selectedItem)
        {
            // Searches the whole subtree by reference, so it returns true for a grandchild as well
            // as a direct child.
            foreach (MenuItem MI in menusubsections)
            {
                if (Object.ReferenceEquals(MI, selectedItem))
                {
                    return true;
                }
                else
                {
                    if (MI.IsChild(selectedItem))
                        return true;
                }
            }
            return false;
        }

        public void AddSubsection(MenuItem newitem)
        {
            menusubsections.Add(newitem);
            newitem.Parent = this;
            // Re-marks the child at the highlighted index as selected, which matters when the
            // first child goes into an empty section.
            if (menusubsections.Count > highlightedoption)
            {
                menusubsections[highlightedoption].Selected = true;
            }

        }

        public void ToggleSectionOpen()
        {
            SectionOpen = !SectionOpen;
            if (!SectionOpen)
            {
                // Three left presses back the child out of editing. A MenuVariable drops one
                // editing level per press, so a Vector3 component being edited at index 2 reaches
                // -1 and stops editing.
                menusubsections[highlightedoption].InterpretLeft();
                menusubsections[highlightedoption].InterpretLeft();
                menusubsections[highlightedoption].InterpretLeft();
            }
        }

        internal override void InterpretLeft()
        {
            //If the item we're on isnt editing anything, we should close our section
            if (!menusubsections[highlightedoption].Editing)
            {
                SectionOpen = false;
            }
            else
            {
                // The child steps out of one editing level while the section stays open.
                menusubsections[highlightedoption].InterpretLeft();
            }

        }

        internal override void InterpretRight()
        {
            if (!SectionOpen)
            {
                SectionOpen = true;
                Flash = true;
            }
            else
            {
                menusubsections[highlightedoption].InterpretRight();
            }

        }

        internal override void ValueDown()
        {
            menusubsections[highlightedoption].ValueDown();
        }

        internal override void ValueUp()
        {
            menusubsections[highlightedoption].ValueUp();
        }

        internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);
            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            game.DrawString(Name, textposition, this.GetTextColor());

            if (SectionOpen)
            {
                int innerposx = posx + MenuItem.position.Width + 5;
                int innerposy = Math.Min(posy, BaseGame.GameWindowHeight - ((menusubsections.Count * MenuItem.position.Height)));
                foreach (MenuItem MI in menusubsections)
                {
                    MI.Draw(game, innerposx, innerposy);
                    innerposy += MenuItem.position.Height;
                }
            }
        }

        internal override bool InterpretUp()
        {
            //If we're not expanded, we do nothing.
            if (!SectionOpen)
                return false;

            //If our subsection is doing something, do that
            if (menusubsections[highlightedoption].InterpretUp())
                return true;

            //if not, cycle our options
            menusubsections[highlightedoption].Selected = false;
            if (highlightedoption > 0)
            {
                // Wraps around: from index 0 the highlight moves to the last child.
                highlightedoption--;
            }
            else
            {
                highlightedoption = menusubsections.Count - 1;
            }
            menusubsections[highlightedoption].Selected = true;
            // Returning true tells the parent section the key was used, so it does not cycle its
            // own highlight.
            return true;
        }

        internal override bool InterpretDown()
        {
            //If we're not expanded, we do nothing.
            if (!SectionOpen)
                return false;

            //If our subsection is doing something, do that
            if (menusubsections[highlightedoption].InterpretDown())
                return true;

            //if not, cycle our options
            menusubsections[highlightedoption].Selected = false;
            if (highlightedoption < menusubsections.Count - 1)
            {
                highlightedoption++;
            }
            else
            {
                highlightedoption = 0;
            }
            menusubsections[highlightedoption].Selected = true;

            return true;
        }
    }
}
