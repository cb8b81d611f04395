/*
 * Captures a character as a still, editable figure for a screenshot scene: its location, animation
 * state, held frame, layer and shadow, drawn through a wrapped Component_Animation. The
 * PlayerEntity and ScriptSimBase constructors copy all of this from a live entity. The other two
 * constructors leave drawComponent null, so Setup or ChangeCharacter(CharacterLookup) must run
 * before Draw or any animation method. Editing methods change the state, frame or character, and
 * GetLayer, GetMaxHeight and GetAddress expose the stored values through IDraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    public class ScreenshotFrozenCharacter : IDraw
    {
        /// <summary>
        /// GetAnimChoices probes enum values 0 to 95 by casting ints, so states numbered above that
        /// are never offered.
        /// </summary>
        const int AnimationStateCount = 96;

        Component_Animation drawComponent;
        public Rectangle Location;
        public AnimationState animstate = AnimationState.BREATH_IDLE;
        public int AnimFrameToHold = 0;
        /// <summary>
        /// Stored relative to Location.Bottom so GetMaxHeight stays correct when Location moves; a
        /// max height of 40 with bottom 100 stores -60.
        /// </summary>
        public int MaxHeightOffset;
        public string CharacterName;
        public int Layer = 1;
        /// <summary>
        /// Private, so XmlSerializer leaves it out; it is only filled by the entity-copying
        /// constructors.
        /// </summary>
        int Address;
        public Rectangle Shadow;
        public KeyEvent associatedEvent;
        /// <summary>
        /// Kept out of XML; the initializer still sets it true on a deserialized instance.
        /// </summary>
        [XmlIgnore]
        public bool ShouldDraw = true;
        /// <summary>
        /// The anim passed here is overwritten once Setup replaces it with the new component's
        /// stateToUse.
        /// </summary>
        public ScreenshotFrozenCharacter(AnimationState anim, String name, Rectangle loc)
        {
            animstate = anim;
            CharacterName = name;
            Location = loc;
        }
        public ScreenshotFrozenCharacter()
        {
        }
        public ScreenshotFrozenCharacter(PlayerEntity player)
        {
            Location = player.MovementComp.Location;
            drawComponent = player.animComponent;
            MaxHeightOffset = (int)(player.GetMaxHeight() - Location.Bottom);
            Layer = player.GetLayer();
            Address = player.GetAddress();
            animstate = drawComponent.stateToUse;
            CharacterName = drawComponent.GetFirstCharacterInfo().Name;
            Shadow = drawComponent.GetFirstCharacterInfo().ShadowRect;
        }
        public ScreenshotFrozenCharacter(ScriptSimBase sim)
        {
            drawComponent = sim.AnimComp;
            Location = sim.moveComp.Location;
            animstate = drawComponent.stateToUse;
            CharacterName = drawComponent.GetFirstCharacterInfo().Name;
            Shadow = drawComponent.GetFirstCharacterInfo().ShadowRect;
            MaxHeightOffset = (int)(sim.GetMaxHeight() - Location.Bottom);
            Layer = sim.GetLayer();
            Address = sim.GetAddress();
        }
        public void Draw(BaseGame game)
        {
            // Hidden characters still draw while debug info is shown, faded to 60% by the colour
            // choice below.
            if (ShouldDraw || ScreenshotGameMode.ShowDebugInfo)
            {
                if (ScreenshotGameMode.DRAW_SHADOWS)
                {
                    // The shadow rectangle is an offset from Location's top-left, drawn at half
                    // alpha.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(ScriptSimBase.SHADOW_IDX), new Rectangle(Location.Location + Shadow.Location, Shadow.Size), Color.White * 0.5f);
                }

                drawComponent.Draw(game, Location, ShouldDraw ? Color.White : Color.White * 0.6f);
                if(CharacterName.Contains("Fairweather"))
                {
                    // Rectangle is a struct, so shifting MirrorPos leaves Location unchanged.
                    Rectangle MirrorPos = Location;
                    MirrorPos.Y += 176;
                    drawComponent.DrawInverted(game, MirrorPos, Color.Black);
                }
            }
        }

        /// <summary>
        /// MistHeight is ignored; the full character is drawn.
        /// </summary>
        public virtual void DrawPartial(BaseGame game, int MistHeight)
        {
            Draw(game);
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        {
            return Address;
        }

        public int GetLayer()
        {
            return Layer;
        }

        public int GetMaxHeight()
        {
            // With bottom 100 and offset -60 this returns 40.
            return Location.Bottom + MaxHeightOffset;
        }

        public bool IsOnScreen()
        {
            return Location.Intersects(BaseGame.CameraWindowRect);
        }

        internal string[] GetAnimChoices()
        {
            // Only states the first character info has animations for are listed, by enum name.
            List<String> retVal = new List<string>();
            for (int i = 0; i < AnimationStateCount; i++)
            {
                AnimationState item = (AnimationState)i;
                if (drawComponent.GetFirstCharacterInfo().animationStates.ContainsKey(item))
                {
                    retVal.Add(item.ToString());
                }
            }
            return retVal.ToArray();
        }
        internal void SetAnimState(AnimationState animationState)
        {
            animstate = animationState;
            drawComponent.SetState(animationState, true);
        }
        internal void AnimFrameChange(int change)
        {
            AnimFrameToHold += change;
            // Clamps to the range 0 to TotalFrameCount; if the current state has no animation,
            // only the lower bound applies. With TotalFrameCount 7, holding 6 and change +3 gives
            // 9, clamped to 7.
            if (AnimFrameToHold < 0)
            {
                AnimFrameToHold = 0;
            }
            else if (drawComponent.GetFirstCharacterInfo().animationStates.ContainsKey(drawComponent.stateToUse) && AnimFrameToHold > drawComponent.GetFirstCharacterInfo().animationStates[drawComponent.stateToUse].TotalFrameCount)
            {
                AnimFrameToHold = drawComponent.GetFirstCharacterInfo().animationStates[drawComponent.stateToUse].TotalFrameCount;
            }
            drawComponent.SetActiveAnimFrame(AnimFrameToHold);
        }
        internal void UpdateAnims()
        {
            drawComponent.UpdateActiveAnim();
        }
        /// <summary>
        /// Rebuilds through Setup, which resets animstate to the new component's default and drops
        /// any palette set earlier.
        /// </summary>
        internal void ChangeCharacter(string newcharacter)
        {
            CharacterName = newcharacter;
            Setup();
        }
        public int GetTotalFrameCountForCurrentAnimState()
        {
            if(!drawComponent.GetFirstCharacterInfo().animationStates.ContainsKey(drawComponent.stateToUse))
            {
                return 0; 
            }
            // A TotalFrameCount of 7 reports 8 frames, matching the clamp in AnimFrameChange,
            // which allows frame 7.
            return drawComponent.GetFirstCharacterInfo().animationStates[drawComponent.stateToUse].TotalFrameCount + 1;
        }

        internal string GetAnimState()
        {
            return drawComponent.stateToUse.ToString();
        }
        /// <summary>
        /// Builds a fresh component from CharacterName, then takes the character's own name, shadow
        /// and doubled size, so a 16x24 character gets a 32x48 Location.
        /// </summary>
        internal void Setup()
        {
            drawComponent = new Component_Animation(CharacterManager.GetCharacter(CharacterName));
            animstate = drawComponent.stateToUse;
            CharacterName = drawComponent.GetFirstCharacterInfo().Name;
            this.Shadow = drawComponent.GetFirstCharacterInfo().ShadowRect;
            this.Location.Size = drawComponent.GetFirstCharacterInfo().GetSize() * new Point(2, 2);
            // The offset is the collision rectangle's bottom minus the doubled height.
            this.MaxHeightOffset = drawComponent.GetFirstCharacterInfo().CollisionRectangle.Bottom - this.Location.Size.Y;
        }
        internal void AdjustAnimForTicksElapsed(int ticksElapsed)
        {
            drawComponent.SetCurrentFrameBasedOnTicks(ticksElapsed);
        }
        /// <summary>
        /// Unlike Setup, this keeps the current animstate and reapplies it to the new component. It
        /// also leaves MaxHeightOffset unchanged.
        /// </summary>
        internal void ChangeCharacter(CharacterLookup charlookup)
        {
            drawComponent = new Component_Animation(CharacterManager.Characters[charlookup.CharacterAnimsID]);
            SetPalette(charlookup.palette);
            // A head value of -1 keeps the animation's default head.
            if(charlookup.head != -1)
            {
                drawComponent.activeAnim.SetHeadType((ActiveAnimation.HeadVariant)charlookup.head, false);
            }
            CharacterName = drawComponent.GetFirstCharacterInfo().Name;
            this.Shadow = drawComponent.GetFirstCharacterInfo().ShadowRect;
            this.Location.Size = drawComponent.GetFirstCharacterInfo().GetSize() * new Point(2, 2);
            drawComponent.SetState(this.animstate, true);
            drawComponent.UpdateActiveAnim();
        }
        internal void SetPalette(PaletteSwapInstance paletteSwap)
        {
            // Before a component exists the palette is silently dropped.
            if (drawComponent != null)
            {
                drawComponent.PaletteSwap = paletteSwap;
            }
        }
    }
}
