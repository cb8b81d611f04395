/*
 * Editor mode for aligning head sprites onto body animation frames by editing
 * CharacterManager.HeadPositionFrames, a dictionary keyed by the expanded-sprite index of each
 * body frame. index is a position in the dictionary's enumeration order. RefreshCurrentFrame turns
 * index into currentFrame, seeds blank entries from the previously viewed frame, and recomputes
 * HeadStartFrame from that frame's body variant and the chosen head variant. Update maps keys to
 * edits, with held keys throttled through heldDelay, and F2/F3 hand control to the sprite list
 * editor, which returns through callbacks. DrawOverlay shows the body and head at scale 4 plus a
 * strip of head candidates, and records the hovered candidate so that Update can apply it on a
 * click.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    class TestHeadVariant : EditorMode
    {
        /// <summary>
        /// Replaced in the constructor, when RefreshCurrentFrame recomputes it from the body and
        /// head variant.
        /// </summary>
        int HeadStartFrame = 33777;
        /// <summary>
        /// A position in HeadPositionFrames enumeration order, not a sprite index.
        /// </summary>
        int index = 0;
        int currentFrame;
        ActiveAnimation.HeadVariant head = ActiveAnimation.HeadVariant.Head1;
        /// <summary>
        /// Game time in seconds before held input is accepted again; -1 lets the next check through
        /// at once.
        /// </summary>
        internal double heldDelay = -1;
        /// <summary>
        /// Held keys repeat every 0.1 s, about ten times a second.
        /// </summary>
        double HELD_TIME = 0.1;

        public TestHeadVariant():base()
        {
            RefreshCurrentFrame();
        }
        public override void Update()
        {
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.Escape, false))
            {
                Finished = true;
            }
            // Ctrl+S saves. While Ctrl is held, the nudge and bracket handling below is skipped.
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.S) && MonoProtoFramework.BaseGame.IsCtrlDown())
            {
                CharacterManager.SaveHeadPositionSetup();
            }
            if (MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
            {
                // Runs only when the repeat delay has passed and the current frame has an entry to
                // edit.
                if (CharacterManager.HeadPositionFrames.ContainsKey(currentFrame) && !MonoProtoFramework.BaseGame.IsCtrlDown())
                {
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))
                    {
                        // Offsets move 2 units per step; the overlay doubles them when drawing at
                        // scale 4.
                        CharacterManager.HeadPositionFrames[currentFrame].headoffset.Y += 2;
                    }
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
                    {
                        CharacterManager.HeadPositionFrames[currentFrame].headoffset.Y -= 2;
                    }
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT))
                    {
                        CharacterManager.HeadPositionFrames[currentFrame].headoffset.X -= 2;
                    }
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT))
                    {
                        CharacterManager.HeadPositionFrames[currentFrame].headoffset.X += 2;
                    }
                    
                    // Uses key-down rather than key-pressed, so holding a bracket steps through
                    // frames at the HELD_TIME rate.
                    if (MonoProtoFramework.BaseGame.IsKeyDown_Old(Keys.OemOpenBrackets))
                    {
                        index = Math.Max(0, index - 1);
                        RefreshCurrentFrame();
                    }
                    if (MonoProtoFramework.BaseGame.IsKeyDown_Old(Keys.OemCloseBrackets))
                    {
                        // Clamped to the last entry, as the other bracket clamps at 0.
                        index = Math.Min(CharacterManager.HeadPositionFrames.Count - 1, index + 1);
                        RefreshCurrentFrame();
                    }
                    
                    // Arms the delay only while a movement or bracket key is held. Example: at
                    // 12.0 s, the next step is taken after 12.1 s. Otherwise the delay is reset so
                    // the next press acts immediately.
                    if (GameStatePlayGame.keybindings.IsMovementKeyDown() || MonoProtoFramework.BaseGame.IsKeyDown_Old(Keys.OemOpenBrackets) || MonoProtoFramework.BaseGame.IsKeyDown_Old(Keys.OemCloseBrackets))
                    {
                        heldDelay = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME;
                    }
                    else
                    {
                        heldDelay = -1;
                    }
                }
            }
            // F3 lets the user pick a body sheet; ChosenBodySprite then adds entries for its
            // frames.
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.F3))
            {
                MonoProtoFramework.BaseGame.ToggleSpriteListEditorMode();
                MonoProtoFramework.BaseGame.spriteListEditor.SetPurpose("Choose sheet with bodies to match to head variants");
                MonoProtoFramework.BaseGame.spriteListEditor.ChangeSelectMode(
                    MonoProtoFramework.SpriteSelectionMode.HAND_CREATED, true);
                GameStateGameModeEditor.returnFromSpriteEditorAction = ChosenBodySprite;
            }
            // F2 picks a head sprite directly, but the next RefreshCurrentFrame replaces it again.
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.F2))
            {
                MonoProtoFramework.BaseGame.ToggleSpriteListEditorMode();
                MonoProtoFramework.BaseGame.spriteListEditor.SetPurpose("Choose sheet with bodies to match to head variants");
                MonoProtoFramework.BaseGame.spriteListEditor.ChangeSelectMode(
                    MonoProtoFramework.SpriteSelectionMode.HAND_CREATED, true);
                GameStateGameModeEditor.returnFromSpriteEditorAction = ChosenHeadSprite;
            }
            // N moves forward until it reaches a frame from a different OverallImageIndex than the
            // current one, or stops at the last entry. Every frame passed over goes through
            // RefreshCurrentFrame, so blank entries along the way are seeded from their
            // predecessor.
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.N))
            {
                var current = MonoProtoFramework.BaseGame.allSprites.expandedSprites[currentFrame].OverallImageIndex;
                while (index < CharacterManager.HeadPositionFrames.Count-1)
                {
                    index++;
                    RefreshCurrentFrame();
                    var testFrame = MonoProtoFramework.BaseGame.allSprites.expandedSprites[currentFrame].OverallImageIndex;
                    if (testFrame != current)
                    {
                        break;
                    }
                }
            }
            // M walks backward the same way, so it lands on the last frame of the previous image,
            // not its first.
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.M))
            {
                var current = MonoProtoFramework.BaseGame.allSprites.expandedSprites[currentFrame].OverallImageIndex;
                while (index > 0)
                {
                    index--;
                    RefreshCurrentFrame();
                    var testFrame = MonoProtoFramework.BaseGame.allSprites.expandedSprites[currentFrame].OverallImageIndex;
                    if (testFrame!= current)
                    {
                        break;
                    }
                }
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.H) && CharacterManager.HeadPositionFrames.ContainsKey(currentFrame))
            {
                CharacterManager.HeadPositionFrames[currentFrame].HorizontalFlip = !CharacterManager.HeadPositionFrames[currentFrame].HorizontalFlip;
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.F) && CharacterManager.HeadPositionFrames.ContainsKey(currentFrame))
            {
                CharacterManager.HeadPositionFrames[currentFrame].DrawLast = !CharacterManager.HeadPositionFrames[currentFrame].DrawLast;
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.OemComma) && CharacterManager.HeadPositionFrames.ContainsKey(currentFrame))
            {
                // headFrame stays within 0 to MAX_HEAD_FRAME.
                CharacterManager.HeadPositionFrames[currentFrame].headFrame = Math.Max(0, 
                    CharacterManager.HeadPositionFrames[currentFrame].headFrame - 1);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.OemPeriod) && CharacterManager.HeadPositionFrames.ContainsKey(currentFrame))
            {
                CharacterManager.HeadPositionFrames[currentFrame].headFrame = Math.Min(MAX_HEAD_FRAME,
                    CharacterManager.HeadPositionFrames[currentFrame].headFrame + 1);
            }
            // Each numpad key switches the head variant, which changes HeadStartFrame through
            // RefreshCurrentFrame.
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.NumPad1))
            {
                SetHeadVariant(ActiveAnimation.HeadVariant.Head1);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.NumPad2))
            {
                SetHeadVariant(ActiveAnimation.HeadVariant.Head2);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.NumPad3))
            {
                SetHeadVariant(ActiveAnimation.HeadVariant.Head3);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.NumPad4))
            {
                SetHeadVariant(ActiveAnimation.HeadVariant.Head4);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Keys.Delete))
            {
                // Removing a missing key does nothing. After a removal, index is clamped to the
                // new count: with five entries and index 4, deleting leaves index 3.
                CharacterManager.HeadPositionFrames.Remove(currentFrame);
                index = Math.Min(CharacterManager.HeadPositionFrames.Count-1, index);
                RefreshCurrentFrame();
            }
            if (MonoProtoFramework.BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                // mouseoverhead comes from the previous DrawOverlay call.
                if (mouseoverhead != -1 && CharacterManager.HeadPositionFrames.ContainsKey(currentFrame))
                {
                    CharacterManager.HeadPositionFrames[currentFrame].headFrame = mouseoverhead;
                }
            }
        }

        private void SetHeadVariant(ActiveAnimation.HeadVariant newhead)
        {
            head = newhead;
            RefreshCurrentFrame();
        }

        void ChosenHeadSprite(int newsprite)
        {
            HeadStartFrame = newsprite;
        }
        void ChosenBodySprite(int newsprite)
        {
            // X is used as the first sprite index and Y as the frame count. Example: X 100 and Y 8
            // add keys 100 to 107 if absent, each with a default setup.
            var bodyinfo = MonoProtoFramework.BaseGame.allSprites.GetCompactSpriteInfo(newsprite);
            for (int i = 0; i < bodyinfo.Y; i++)
            {
                if (!CharacterManager.HeadPositionFrames.ContainsKey(bodyinfo.X + i))
                {
                    CharacterManager.HeadPositionFrames.Add(bodyinfo.X + i, new HeadPositionSetup());
                }
            }
        }
        private void RefreshCurrentFrame()
        {
            // Remembered before moving so its values can be copied into the new frame.
            var lastframe = currentFrame;
            var i = 0;
            // Walks to the index-th key. If index is past the end, or is -1 after deleting the
            // last entry, currentFrame is left unchanged.
            foreach (var kv in CharacterManager.HeadPositionFrames)
            {
                if (i == index)
                {
                    currentFrame = kv.Key;
                    break;
                }
                i++;
            }
            //possibly new frame in dictionart - copy old data into it
            if (CharacterManager.HeadPositionFrames.ContainsKey(lastframe))
            {
                // A zero offset counts as unset, so all four fields are copied from the previous
                // frame. This also overwrites a frame whose head deliberately sits at (0,0).
                if (CharacterManager.HeadPositionFrames[currentFrame].headoffset == Point.Zero)
                {
                    //copy
                    CharacterManager.HeadPositionFrames[currentFrame].headoffset = CharacterManager.HeadPositionFrames[lastframe].headoffset;
                    CharacterManager.HeadPositionFrames[currentFrame].headFrame = CharacterManager.HeadPositionFrames[lastframe].headFrame;
                    CharacterManager.HeadPositionFrames[currentFrame].HorizontalFlip = CharacterManager.HeadPositionFrames[lastframe].HorizontalFlip;
                    CharacterManager.HeadPositionFrames[currentFrame].DrawLast = CharacterManager.HeadPositionFrames[lastframe].DrawLast;
                }
            }



            // Recomputed on every frame change, because the body variant can differ between
            // frames.
            HeadStartFrame = ActiveAnimation.GetHeadStart(GetBodyForFrame(), head);

        }
        BodyVariant GetBodyForFrame()
        {
            // The body is looked up through the image that the current expanded sprite belongs to.
            return CharacterManager.FindBodyForCharacterUsingImage(MonoProtoFramework.BaseGame.allSprites.expandedSprites[currentFrame].OverallImageIndex);
        }

        /// <summary>
        /// Set by DrawOverlay to the hovered candidate, or -1 when the pointer is over none.
        /// </summary>
        int mouseoverhead = -1;
        int MAX_HEAD_FRAME = 10;
        internal override void DrawOverlay(MonoProtoFramework.BaseGame game)
        {
            game.DrawColoredRectangle(MonoProtoFramework.BaseGame.GameWindowRect, Color.White);
            var loc = new Point(100);
            if (CharacterManager.HeadPositionFrames.ContainsKey(currentFrame))
            {
                // When DrawLast is set, the body is drawn first and the head on top; otherwise the
                // body covers the head.
                if (CharacterManager.HeadPositionFrames[currentFrame].DrawLast)
                {
                    MonoProtoFramework.UI_Helpers.DrawExpandedSprite(game, currentFrame, loc, Color.White, 4);
                    MonoProtoFramework.UI_Helpers.DrawExpandedSprite(game, HeadStartFrame + CharacterManager.HeadPositionFrames[currentFrame].headFrame,
                        loc + CharacterManager.HeadPositionFrames[currentFrame].headoffset * new Point(2), Color.White, 4,
                        CharacterManager.HeadPositionFrames[currentFrame].HorizontalFlip);
                }
                else
                {
                    MonoProtoFramework.UI_Helpers.DrawExpandedSprite(game, HeadStartFrame + CharacterManager.HeadPositionFrames[currentFrame].headFrame,
                        loc + CharacterManager.HeadPositionFrames[currentFrame].headoffset * new Point(2), Color.White, 4,
                        CharacterManager.HeadPositionFrames[currentFrame].HorizontalFlip);
                    MonoProtoFramework.UI_Helpers.DrawExpandedSprite(game, currentFrame, loc, Color.White, 4);
                }

            }


            // Candidates run rightward from (800,100) with a 10-pixel gap. The hovered one gets a
            // white outline and the selected one a gold outline.
            var start = new Point(800, 100);
            mouseoverhead = -1;
            for (int i = 0; i < MAX_HEAD_FRAME; i++)
            {
                var drawnSize = MonoProtoFramework.UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game,
                    HeadStartFrame + i, start);
                if (MonoProtoFramework.BaseGame.mouseInput.MousePosition.Intersects(new Rectangle(start, drawnSize)))
                {
                    game.DrawRectOutline(Color.White, new Rectangle(start, drawnSize), 1);
                    mouseoverhead = i;
                }
                if (CharacterManager.HeadPositionFrames.ContainsKey(currentFrame) && CharacterManager.HeadPositionFrames[currentFrame].headFrame == i)
                {
                    game.DrawRectOutline(Color.Gold, new Rectangle(start, drawnSize), 1);
                }
                start.X += drawnSize.X + 10;
            }
        }
    }
    /// <summary>
    /// One entry per body frame. headFrame and HorizontalFlip are written as XML attributes;
    /// headoffset and DrawLast use the serializer's default element form.
    /// </summary>
    public class HeadPositionSetup
    {
        [XmlAttribute]
        public int headFrame;
        [XmlAttribute]
        public bool HorizontalFlip;
        public Point headoffset;
        /// <summary>
        /// New entries draw the head over the body.
        /// </summary>
        public bool DrawLast = true;

        public HeadPositionSetup()
        { }

        /// <summary>
        /// Draws the head at scale 2. When flipped horizontally, the X offset is mirrored as
        /// location.Width - 64 - headoffset.X; for example, width 128 and offset 20 give 44. The
        /// head flips if either the caller or this entry asks for it.
        /// </summary>
        internal void Draw(MonoProtoFramework.BaseGame game, ActiveAnimation anim, Rectangle location, Color color, bool flipHorizontally, Point offset, bool offsetInLocation)
        {
            MonoProtoFramework.UI_Helpers.DrawExpandedSprite(game, anim.GetHeadStart() + headFrame, 
                    location.Location + (offsetInLocation ? Point.Zero : offset) +
                    (flipHorizontally ? new Point(location.Width - 64 - headoffset.X, headoffset.Y) : headoffset),
                    color, 2 ,flipHorizontally || HorizontalFlip);
        }
        /// <summary>
        /// Draws the head at scale 1. When flipped, it takes the offset from the player's active
        /// animation rather than from this entry, with 2 added to Y. The offset sum is halved
        /// before being added to location: for example, width 64 and a base X of 10 give (128 - 64
        /// - 10) / 2 = 27.
        /// </summary>
        internal void DrawHalfSize(MonoProtoFramework.BaseGame game, ActiveAnimation anim, Rectangle location, Color color, bool flipHorizontally, Point offset, bool offsetInLocation)
        {
            var basehead = GameStatePlayGame.player.animComponent.activeAnim.GetHeadPosition();
            MonoProtoFramework.UI_Helpers.DrawExpandedSprite(game, anim.GetHeadStart() + headFrame,
                    location.Location + ((offsetInLocation ? Point.Zero : offset) +
                    (flipHorizontally ? new Point(location.Width*2 - 64 - basehead.headoffset.X, basehead.headoffset.Y + 2 ) : headoffset))/new Point(2),
                    color, 1, flipHorizontally || HorizontalFlip);
        }
    }
}
