/*
 * Lists development notes in a scrollable, clipped panel, one row per note with an edit icon, a
 * clickable summary and a remove icon. SetDevNotes keeps the caller's list by reference and
 * rebuilds the rows; Update watches its count and rebuilds and repositions when notes are added or
 * removed. Rows are placed from the scroll bar offset and clipped to a 150 px viewport under the
 * header. Clicking a summary raises GoTo, and the edit icon selects a note for NoteUpdate and
 * DrawNote, which type into and draw its details.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class PanelProjectTracking : PanelBase
    {
        /// <summary>
        /// Raised by Button_Clicked with the clicked note.
        /// </summary>
        public delegate void GoToHandler(DevelopmentNote gameObj);
        public event GoToHandler GoTo;

        /// <summary>
        /// The caller's list, held by reference: removals here change it, and outside additions are
        /// picked up by the count check in Update. It is null until SetDevNotes runs, so that call
        /// must come before Update.
        /// </summary>
        private List<DevelopmentNote> DevNotes;
        /// <summary>
        /// Currently a full copy of DevNotes; row i in UIControls belongs to entry i of this list.
        /// </summary>
        private List<DevelopmentNote> FilteredDevNotes;

        /// <summary>
        /// Count seen at the last check in Update; a mismatch with DevNotes.Count triggers a
        /// rebuild.
        /// </summary>
        private int noteObjectCount;
        private DevelopmentNote selectedNote;

        /// <summary>
        /// Viewport below the header, recomputed by ChangeYStart; Update and Draw use it for mouse
        /// hit-testing and clipping.
        /// </summary>
        private Rectangle scissorRect;
        private GUIControlScrollBar scrollBar;

        private static int MAX_PANEL_HEIGHT = 150;
        private static int CONTROL_OBJECT_HEIGHT = 20;

        /// <summary>
        /// Only set to true here, by Enter in NoteUpdate; clearing it is left to the caller.
        /// </summary>
        public bool FinishedEditing;
        private static int CHAR_LIMIT = 1000;

        public PanelProjectTracking(int x, int y)
            : base(x, y, "Project Tracking")
        {
            DevNotes = null;
            FilteredDevNotes = new List<DevelopmentNote>();

            scrollBar = new GUIControlScrollBar(new Rectangle(x + EditorPanel.PANEL_WIDTH - 15, y, 15, MAX_PANEL_HEIGHT), 15);
            scrollBar.ChangedScrollPosition += new Action(ChangedScrollPosition);
        }

        private void ChangedScrollPosition()
        {
            ChangedScrollPositionInternal();
        }

        /// <summary>
        /// Returns the rows' bottom edge relative to the header top when the list overflows, or the
        /// rows' total height when it fits. Clamp example: header 20 and ten 20 px rows (200 px).
        /// If the offset gives yoffset -40, then -40 + 200 = 160 &lt; 170, so yoffset becomes 170 -
        /// 200 = -30 and the last row ends at the viewport bottom.
        /// </summary>
        private int ChangedScrollPositionInternal()
        {
            int yoffset = HeaderButton.GetHeight() + scrollBar.OffsetPixels;
            int gameObjectsHeight = GetActualPanelContentsHeight();
            if (gameObjectsHeight > MAX_PANEL_HEIGHT)
            {
                if (yoffset + gameObjectsHeight < HeaderButton.GetHeight() + MAX_PANEL_HEIGHT)
                {
                    yoffset = HeaderButton.GetHeight() + MAX_PANEL_HEIGHT - gameObjectsHeight;
                }
                return UpdateControls(yoffset);
            }
            else
            {
                UpdateControls(yoffset);
                return gameObjectsHeight;
            }
        }

        /// <summary>
        /// Unclipped height: the sum of the note rows, measured by the edit button column only.
        /// </summary>
        private int GetActualPanelContentsHeight()
        {
            if (!IsExpanded)
            {
                return HeaderButton.GetHeight();
            }
            int height = 0;
            // Reads UIControls indices 1..n, the edit buttons, relying on the order built by
            // RefreshFilteredList; n notes of 20 px give n * 20.
            for (int i = 1; i <= FilteredDevNotes.Count; i++)
            {
                height += UIControls[i].GetHeight();
            }
            return height;
        }
        public override int GetPanelContentsHeight()
        {
            if (!IsExpanded)
            {
                return HeaderButton.GetHeight();
            }
            // The visible height caps the rows at the viewport: a 20 px header with 200 px of rows
            // reports 20 + 150 = 170.
            return HeaderButton.GetHeight() + Math.Min(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT);
        }

        internal override void ChangeYStart()
        {
            // Rows must be placed first, because the returned height sizes the scissor rectangle.
            int updatedHeight = ChangedScrollPositionInternal();
            scissorRect.X = HeaderButton.Location.X;
            scissorRect.Y = HeaderButton.Location.Y + HeaderButton.GetHeight();
            scissorRect.Width = HeaderButton.Location.Width;
            scissorRect.Height = Math.Min(updatedHeight, MAX_PANEL_HEIGHT);
            scrollBar.UpdateLocation(HeaderButton.Location.X + EditorPanel.PANEL_WIDTH - 15, HeaderButton.Location.Y + HeaderButton.GetHeight());
            // Gives the scroll bar the full content height against the 150 px viewport, which sets
            // the panelHeight that Draw checks.
            scrollBar.Update(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT);
        }

        private int UpdateControls(int yoffset)
        {
            // UIControls holds the header at 0, then n edit buttons, n summaries and n remove
            // buttons, so row i's three controls sit at i, i + n and i + 2n. Each row steps down
            // by the edit button's height.
            int adjustness = yoffset;
            for (int i = 1; i <= FilteredDevNotes.Count; i++)
            {
                UIControls[i].UpdateLocation(HeaderButton.Location.X + 5, HeaderButton.Location.Y + adjustness);
                UIControls[i + FilteredDevNotes.Count].UpdateLocation(HeaderButton.Location.X + 20, HeaderButton.Location.Y + adjustness);
                UIControls[i + 2 * FilteredDevNotes.Count].UpdateLocation(HeaderButton.Location.X + 190, HeaderButton.Location.Y + adjustness);
                adjustness += UIControls[i].GetHeight();
            }
            
            return adjustness;
        }

        internal void SetSelectedNote(DevelopmentNote gameObj)
        {
            selectedNote = gameObj;
        }

        public override void Update(int startY)
        {
            base.Update(startY);

            // Also fires right after a removal in this panel, since that changes DevNotes.Count;
            // the rebuild then gets ChangeYStart, which RefreshFilteredList alone does not call.
            if (DevNotes.Count != noteObjectCount)
            {
                RefreshFilteredList();
                ChangeYStart();
                noteObjectCount = DevNotes.Count;
            }
            // Scroll input is taken only while the panel is expanded and the mouse is over the
            // clipped list area.
            if (IsExpanded && scissorRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                scrollBar.Update(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT);
            }
        }

        public override void Draw(BaseGame game)
        {
            // The header is drawn before the scissor rectangle is applied.
            HeaderButton.Draw(game, null);
            game.SetupScissorRect(scissorRect);
            base.Draw(game);
            // The scroll bar appears only when the content height last given to it exceeds the
            // viewport.
            if (IsExpanded && scrollBar.panelHeight > MAX_PANEL_HEIGHT)
            {
                scrollBar.Draw(game);
            }
            game.EndScissorRectAndReturnToNormal();
        }

        public void SetDevNotes(List<DevelopmentNote> DevNotes)
        {
            this.DevNotes = DevNotes; 
            // Rebuilds without repositioning; the count check in Update runs ChangeYStart on a
            // later frame if the count differs from noteObjectCount.
            RefreshFilteredList();
        }

        private void RefreshFilteredList()
        {
            FilteredDevNotes.Clear();
            for (int i = 0; i < DevNotes.Count; i++)
            {
                FilteredDevNotes.Add(DevNotes[i]);
            }

            // All controls are recreated, and the header is re-added first so indices 1..3n follow
            // the order UpdateControls expects.
            UIControls.Clear();
            UIControls.Add(HeaderButton);
            for (int i = 0; i < FilteredDevNotes.Count; i++)
            {
                GUIControlButton button = new GUIControlButton(GUIControlBase.PENCIL, new Rectangle(HeaderButton.Location.X + 5,
                    HeaderButton.Location.Y + HeaderButton.Location.Height + (i) * CONTROL_OBJECT_HEIGHT, 15, CONTROL_OBJECT_HEIGHT), "");
                // Each button carries its note, so the click handlers find the note without
                // tracking indices.
                button.AssociatedObject = FilteredDevNotes[i];
                button.Clicked += new GUIControlButton.EventHandler(Button_EditClicked);
                UIControls.Add(button);
            }
            for (int i = 0; i < FilteredDevNotes.Count; i++)
            {
                GUIControlButton button = new GUIControlButton(new Rectangle(HeaderButton.Location.X + 20,
                    HeaderButton.Location.Y + HeaderButton.Location.Height + i * CONTROL_OBJECT_HEIGHT, 170, CONTROL_OBJECT_HEIGHT),
                    FilteredDevNotes[i].GetShortString(), TextLocation.MiddleLeftJ);
                button.AssociatedObject = FilteredDevNotes[i];
                button.Clicked += new GUIControlButton.EventHandler(Button_Clicked);
                UIControls.Add(button);
            }
            for (int i = 0; i < FilteredDevNotes.Count; i++)
            {
                GUIControlButton button = new GUIControlButton(GUIControlBase.REMOVE, new Rectangle(HeaderButton.Location.X + 190,
                    HeaderButton.Location.Y + HeaderButton.Location.Height + i * CONTROL_OBJECT_HEIGHT, CONTROL_OBJECT_HEIGHT, CONTROL_OBJECT_HEIGHT), "");
                button.AssociatedObject = FilteredDevNotes[i];
                button.Clicked += new GUIControlButton.EventHandler(Button_RemoveClicked);
                UIControls.Add(button);
            }
        }

        private void Button_EditClicked(object sender)
        {
            GUIControlButton button = sender as GUIControlButton;
            if (button != null)
            {
                DevelopmentNote dev = button.AssociatedObject as DevelopmentNote;
                if (dev != null)
                {
                    SetSelectedNote(dev);
                    GameStateGameModeEditor.EditingNotesMode = true;
                }
            }
        }

        private void Button_RemoveClicked(object sender)
        {
            GUIControlButton button = sender as GUIControlButton;
            if (button != null)
            {
                DevelopmentNote gameObj = button.AssociatedObject as DevelopmentNote;
                if (gameObj != null)
                {
                    // Changes the caller's list, then rebuilds at once; positions are corrected
                    // when Update next sees the changed count.
                    DevNotes.Remove(gameObj);
                    RefreshFilteredList();
                }
            }

        }
        private void Button_Clicked(object sender)
        {
            // Looks the note up in the filtered list; an index of -1 or no subscribers means
            // nothing is raised.
            int index = FilteredDevNotes.IndexOf((DevelopmentNote)((GUIControlButton)sender).AssociatedObject);
            if (GoTo != null && index >= 0)
            {
                GoTo(FilteredDevNotes[index]);
            }
        }

        internal void NoteUpdate()
        {
            // Flags text input, then adds typed characters to the selected note's details, up to
            // CHAR_LIMIT. selectedNote must first be set by SetSelectedNote or the edit button.
            BaseGame.IsInputtingText = true;
            bool isShifting;
            selectedNote.Details = BaseGame.CheckForTextInput(selectedNote.Details, out isShifting, CHAR_LIMIT);
            
            if (BaseGame.WasKeyPressed(Keys.Enter, false))
            {
                FinishedEditing = true;
            }
        }

        internal void DrawNote(BaseGame game)
        {
            // A full-window overlay inset 50 px on each side; details wrap at the window width
            // minus 200, leaving a 100 px margin on both sides.
            game.DrawColoredRectangle(new Rectangle(50, 50, BaseGame.GameWindowWidth - 100, BaseGame.GameWindowHeight - 100), Color.YellowGreen);
            game.DrawString("Note Details (" + CHAR_LIMIT + " char limit)", new Vector2(100, 60), Color.Black);
            game.DrawWrappedString(selectedNote.Details, new Vector2(100, 100), Color.Black, BaseGame.GameWindowWidth - 200);
        }
    }
}
