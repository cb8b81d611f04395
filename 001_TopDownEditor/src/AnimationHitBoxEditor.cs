/*
 * Debug editor for per-frame animation hitboxes. It plays or steps through the selected animation
 * of the player's animation component and draws the current sprite with its hitbox. Keys add,
 * remove and save a collision box for that sprite. Editing happens in an EditPrefabCollisionPanel
 * on a temporary InteractableObject, and the result is copied into the AnimationHitBoxData when
 * the panel finishes. SetupDebug adds the two dropdowns to the GUI. While an edit is open, Update
 * and DrawOverlay hand everything to the panel and CanFinish is false.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;

namespace TopDownEditor
{
    public class AnimationHitBoxEditor
    {
        private Point startPosition;
        /// <summary>
        /// A position within the current animation, not a sprite index. GetCurrentFrame turns it
        /// into a sprite by adding it to the animation's first frame.
        /// </summary>
        private int AnimFrame;
        AnimationInfo currentAnim;
        /// <summary>
        /// Counts Update calls since the frame last advanced.
        /// </summary>
        private int animFrameTicks;

        private List<GUIControlBase> parentControls;
        private Component_Animation currentAnimComponent;
        private AnimationHitBoxData ahbd = new AnimationHitBoxData();
        /// <summary>
        /// Starts with one empty option, and SetupDebug later fills it with the sorted character
        /// names.
        /// </summary>
        GUIControlDropdown characterToShow = new GUIControlDropdown(new Rectangle(BaseGame.GameWindowWidth - 610, 10, 300, 30), "NewCharacter", new string[] { "" }, 0, -1, false);
        /// <summary>
        /// GetCurrentAnimState casts the selected index directly to AnimationState.
        /// </summary>
        GUIControlDropdown animState = new GUIControlDropdown(new Rectangle(BaseGame.GameWindowWidth - 305, 10, 300, 30), "Anim", CharacterManager.GetTypes(), 0, -1, false);

        /// <summary>
        /// When false, playback is paused and Left/Right step through frames by hand. Space toggles
        /// this flag.
        /// </summary>
        bool AnimHitboxDataUpdate = true;
        private bool CollisionEditMode = false;

        EditPrefabCollisionPanel collisionEditor = new EditPrefabCollisionPanel();
        InteractableObject editingObject = null;

        public AnimationHitBoxEditor()
        {
            startPosition = new Point(100, 100);
            // Replaces the empty data from the field initializer with the contents of the hitbox
            // file, if that file exists.
            ahbd = LoadAnimHitboxData();

            // This is the player's own animation component, so ChangedCharacter's SetAnimInfo
            // changes the player's animation info.
            currentAnimComponent = GameStatePlayGame.player.animComponent;
            currentAnim = currentAnimComponent.GetAnimInfo(GetCurrentAnimState());

            characterToShow.ChangedIndex = ChangedCharacter;
            animState.ChangedIndex = ChangedAnimState;
        }

        private void ChangedAnimState(int newvalue)
        {
            currentAnim = currentAnimComponent.GetAnimInfo(GetCurrentAnimState());
        }

        private void ChangedCharacter(int newvalue)
        {
            // The lookup uses the selected option's text, so the dropdown names must match
            // CharacterLookup keys.
            currentAnimComponent.SetAnimInfo(CharacterManager.CharacterLookup[characterToShow.CurrentOption]);
            currentAnim = currentAnimComponent.GetAnimInfo(GetCurrentAnimState());
        }

        internal static AnimationHitBoxData LoadAnimHitboxData()
        {
            AnimationHitBoxData data = new AnimationHitBoxData();
            string filename = GetHBFilename();
            if (System.IO.File.Exists(filename))
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
                {
                    // Collision lines that come before any Sprite line go to sprite 0. If a sprite
                    // has several collision lines, the last one wins, because SetCollision
                    // overwrites.
                    int currentSprite = 0;
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        // Lines that start with none of the three prefixes are ignored.
                        if(line.StartsWith("Sprite"))
                        {
                            string[] split = line.Split('|');
                            currentSprite = UtilityFunctions.ParseInt(split[1]);
                            continue;
                        }
                        else if (line.StartsWith("ColRect"))
                        {
                            data.SetCollision(currentSprite, new Component_Collision(line));
                            continue;
                        }
                        else if (line.StartsWith("ColMulti"))
                        {
                            data.SetCollision(currentSprite, new Component_MultiCollision(line));
                            continue;
                        }
                    }
                }
            }

            return data;
        }

        internal static string GetHBFilename()
        {
            return System.IO.Path.Combine(BaseGame.DataPath, "AllAnimHBs.txt");
        }

        public void Update()
        {
            //add a collision box to this animation
            if (CollisionEditMode)
            {
                collisionEditor.Update();

                // Copies the collision of the temporary object's only sprite back into the data,
                // cleans up the panel and leaves edit mode.
                if(collisionEditor.Finished)
                {
                    ahbd.SetCollision(editingObject.ObjectSprites[0].SpriteIdx, editingObject.collisionComp);
                    collisionEditor.Cleanup();
                    CollisionEditMode = false;
                }

                //stop any other updates
                return;
            }

            //advance the animation
            if (currentAnim != null && AnimHitboxDataUpdate)
            {
                // Advances one frame every AnimationSpeed updates and wraps to 0 after the last
                // frame. With speed 5 and 4 frames, it shows 0,1,2,3,0, changing every fifth
                // update.
                this.animFrameTicks++;
                if (this.animFrameTicks >= currentAnim.AnimationSpeed)
                {
                    this.animFrameTicks = 0;
                    this.AnimFrame++;
                    if (this.AnimFrame >= currentAnim.TotalFrameCount)
                    {
                        this.AnimFrame = 0;
                    }
                }
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Space))
            {
                AnimHitboxDataUpdate = !AnimHitboxDataUpdate;
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S) && BaseGame.IsCtrlDown())
            {
                ahbd.SaveData();
                BaseGame.AddBanner("Saved Animation Hitbox Data");
            }

            // switch to previous frame
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Left) && AnimHitboxDataUpdate == false)
            {
                AdjustCurrentFrame(-1);
            }
            // switch to next frame
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Right) && AnimHitboxDataUpdate == false)
            {
                AdjustCurrentFrame(1);
            }

            //COLLISION STUFF
            // remove collision box from this animation
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Back))
            {     
                // Removing a sprite that has no entry does nothing.
                int sprite = GetCurrentFrame(GetCurrentAnimState());
                ahbd.RemoveCollision(sprite);
            }

            // Add collision box to this animation
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemPlus))
            {
                int sprite = GetCurrentFrame(GetCurrentAnimState());
                // Opens the panel for this sprite, starting from its stored collision or from a
                // new one.
                this.EditCollision(sprite);
            }
        }

        public bool CanFinish
        {
            get
            {
                return !this.CollisionEditMode;
            }
        }

        /// <summary>
        /// Show a panel that allows the collision of a sprite to be edited
        /// </summary>
        private void EditCollision(int sprite)
        {
            this.CollisionEditMode = true;
            // The temporary object only carries the sprite, the expanded flag and the collision to
            // the panel. Its size is the expanded sprite's source size doubled, so 32x48 becomes
            // 64x96.
            editingObject = new InteractableObject();
            editingObject.ObjectSprites = new List<SpriteForObject>();
            editingObject.ObjectSprites.Add(new SpriteForObject() { SpriteIdx = sprite });
            editingObject.ExpandedSprite = true;
            editingObject.type = InteractType.Bed;
            editingObject.collisionComp = ahbd.GetCollision(sprite);
            editingObject.Location.Size = BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point(2);
            collisionEditor.Setup(editingObject, false);
        }

        public void DrawOverlay(BaseGame game)
        {
            if (this.CollisionEditMode)
            {
                this.collisionEditor.DrawOverlay(game);
                return;
            }

            AnimationState currentState = this.GetCurrentAnimState();
            bool flipHorizontal = this.currentAnimComponent.IsFlippedHorizontally(currentState);
            int sprite = this.GetCurrentFrame(currentState);

            // The hitbox is first drawn alone at startPosition, inside a white outline of a
            // rectangle sized like the player's movement location.
            Rectangle drawRect = new Rectangle(this.startPosition, GameStatePlayGame.player.MovementComp.Location.Size);
            game.DrawRectOutline(Color.White, drawRect, 1f);
            ahbd.Draw(game, sprite, drawRect, flipHorizontal);

            // The sprite is drawn twice. Only the lower copy, at y 450, gets the hitbox drawn over
            // it, so the upper copy shows the sprite uncovered.
            DrawCharacter(game, new Point(600, 200), flipHorizontal, sprite);
            DrawCharacter(game, new Point(600, 450), flipHorizontal, sprite);

            ahbd.Draw(game, sprite, new Rectangle(new Point(600, 450), GameStatePlayGame.player.MovementComp.Location.Size), flipHorizontal);
        }

        private AnimationState GetCurrentAnimState()
        {
            return (AnimationState)animState.CurrentIndex;
        }

        private void DrawCharacter(BaseGame game, Point location, bool flipHorizontally, int correctSpriteIdx)
        {
            // Both DrawCharacter calls draw these labels at the same screen-center spot, so the
            // identical text overlaps.
            game.DrawString(this.AnimFrame + " / " + currentAnim.TotalFrameCount, BaseGame.GameWindowRect.Center.ToVector2() - new Vector2(0, 30), Color.White);
            game.DrawString(correctSpriteIdx + " sprite to draw", BaseGame.GameWindowRect.Center.ToVector2(), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(correctSpriteIdx), new Rectangle(location, GameStatePlayGame.player.MovementComp.Location.Size), Color.White, flipHorizontally);
        }

        private int GetCurrentFrame(AnimationState currentAnimState)
        {
            int firstFrame = this.currentAnimComponent.GetFirstFrame(currentAnimState);
            int framesCount = this.currentAnimComponent.GetFrames(currentAnimState);
            // With zero frames, the animation's first frame index is returned as is.
            if (framesCount > 0)
            {
                // Clamped by framesCount - 1, so the result stays within the animation's frames.
                firstFrame += Math.Min(framesCount - 1, this.AnimFrame);
            }

            return firstFrame;
        }

        internal void SetupDebug(List<GUIControlBase> controls)
        {
            this.parentControls = controls;
            this.parentControls.Add(this.animState);
            this.parentControls.Add(this.characterToShow);
            characterToShow.SetChoices(CharacterManager.GetSortedCharacterNameArray(true));
        }

        internal void AdjustCurrentFrame(int v)
        {
            // Manual stepping clamps instead of wrapping. With 4 frames, +1 at frame 3 stays at 3
            // and -1 at frame 0 stays at 0. With 0 frames, Max keeps AnimFrame at 0.
            this.AnimFrame += v;

            if (this.AnimFrame < 0)
            {
                this.AnimFrame = 0;
            }
            // The frame is clamped to the last frame, TotalFrameCount-1.
            if (this.AnimFrame >= this.currentAnim.TotalFrameCount)
            {
                this.AnimFrame = Math.Max(0, this.currentAnim.TotalFrameCount - 1);
            }
        }

    }
}
