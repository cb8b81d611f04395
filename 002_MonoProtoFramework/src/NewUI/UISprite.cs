using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A sprite from a sprite sheet group. The element takes the size of the sprite's frame
    /// (UI pixels are the art's pixels) unless SetWidth/SetHeight stretch it.
    /// </summary>
    public class UISprite : UIElementBase
    {
        public NewSprite Sprite { get; private set; }
        string group;
        Color tint = Color.White;
        bool fixedWidth, fixedHeight;

        public float Rotation;
        public SpriteEffects SpriteEffect;
        /// <summary>Extra scale of the art (the element's size is unchanged).</summary>
        public Vector2 SpriteScale = Vector2.One;
        /// <summary>Pulses towards white, to point the player at it.</summary>
        public bool TutorialFlash;
        /// <summary>Draw at OverridenPosition (a game-world position) instead of the laid-out place.</summary>
        public bool OverrideDrawPosition;
        public Vector2 OverridenPosition;

        public UISprite(UIElementBase parent, string group, string name, Point offset, bool selectable = false)
            : base(parent, new Rectangle(offset, Point.Zero), selectable)
        {
            this.group = group;
            Sprite = new NewSprite(group, name);
            UpdateAutoSize();
        }

        public UISprite(UIElementBase parent, string group, string name) : this(parent, group, name, Point.Zero) { }

        /// <summary>An empty sprite, set later with SetSprite.</summary>
        public UISprite(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset, Point.Zero), false)
        {
            Sprite = new NewSprite();
        }

        public UISprite(UIElementBase parent) : this(parent, Point.Zero) { }

        /// <summary>A sprite showing the given frame.</summary>
        public UISprite(UIElementBase parent, SpriteFrame frame, Point offset) : this(parent, offset)
        {
            SetSprite(frame);
        }

        /// <summary>A sprite by its id in the game's sprite list.</summary>
        public UISprite(UIElementBase parent, int spriteId, SpriteTypes type = default(SpriteTypes)) : this(parent, Point.Zero)
        {
            SetSprite(spriteId, type);
        }

        public UISprite(UIElementBase parent, int spriteId, Point offset, SpriteTypes type = default(SpriteTypes)) : this(parent, offset)
        {
            SetSprite(spriteId, type);
        }

        public Color Color { get { return tint; } set { tint = value; } }

        /// <summary>Name of a pad button's sprite in the "UI/Buttons" group.</summary>
        public static string GetButtonSpriteName(Buttons button) { return button.ToString().ToLowerInvariant(); }

        /// <summary>Name of the sprite of the pad button bound to the action.</summary>
        public static string GetButtonSpriteName(Actions action)
        {
            return GetButtonSpriteName(UIManagerBase.Instance != null ? UIManagerBase.Instance.ButtonMapping(action) : Buttons.A);
        }

        public UISprite SetColor(Color color)
        {
            tint = color;
            return this;
        }

        public UISprite SetSprite(string group, string name)
        {
            this.group = group;
            Sprite.SetSprite(group, name);
            UpdateAutoSize();
            return this;
        }

        /// <summary>Shows the given frame (e.g. another sprite's current frame).</summary>
        public UISprite SetSprite(SpriteFrame frame)
        {
            Sprite.UnsetAnimation();
            Sprite.SpriteFrame = frame;
            UpdateAutoSize();
            return this;
        }

        /// <summary>Another sprite of the same group.</summary>
        public UISprite SetSprite(string name) { return SetSprite(group, name); }

        public UISprite SetSprite(int spriteId, SpriteTypes type = default(SpriteTypes))
        {
            Sprite.SetSprite(spriteId, type);
            UpdateAutoSize();
            return this;
        }

        /// <summary>Plays an animation of the group (the arguments are the sprite's own SetAnimation's).</summary>
        public UISprite SetAnimation(string group, string name, bool loop = true, int? frameLength = null, bool forceRestart = false)
        {
            this.group = group;
            Sprite.SetAnimation(group, name, loop, frameLength, forceRestart);
            UpdateAutoSize();
            return this;
        }

        /// <summary>Plays an animation of the sprite's own group.</summary>
        public UISprite SetAnimation(string name, bool loop = true, int? frameLength = null)
        {
            return SetAnimation(group, name, loop, frameLength);
        }

        public UISprite SetAnimation(string group, string name, bool loop, bool forceRestart, int? specifiedOffset = null)
        {
            this.group = group;
            Sprite.SetAnimation(group, name, loop, forceRestart, specifiedOffset);
            UpdateAutoSize();
            return this;
        }

        public UISprite SetAnimation(string name) { return SetAnimation(group, name); }

        /// <summary>Shows nothing until SetSprite.</summary>
        public void ClearSprite()
        {
            Sprite = new NewSprite();
        }

        /// <summary>Stretches the sprite to this width.</summary>
        public UISprite SetWidth(int width)
        {
            Offset.Width = width;
            fixedWidth = true;
            UpdatePosition();
            return this;
        }

        /// <summary>Stretches the sprite to this height.</summary>
        public UISprite SetHeight(int height)
        {
            Offset.Height = height;
            fixedHeight = true;
            UpdatePosition();
            return this;
        }

        Point FrameSize
        {
            get
            {
                SpriteFrame frame = Sprite != null ? Sprite.SpriteFrame : null;
                return frame == null ? Point.Zero : Sprite.SliceSize;
            }
        }

        /// <summary>Takes the frame's size again (keeping a width or height set by SetWidth/SetHeight).</summary>
        public void UpdateAutoSize()
        {
            Point size = FrameSize;
            if (!fixedWidth) Offset.Width = size.X;
            if (!fixedHeight) Offset.Height = size.Y;
            if (!fixedWidth) originalOffset.Width = size.X;
            if (!fixedHeight) originalOffset.Height = size.Y;
            UpdatePosition();
        }

        protected override void Update()
        {
            Sprite.Update();
            if (!fixedWidth || !fixedHeight)
            {
                Point size = FrameSize;
                if ((!fixedWidth && Offset.Width != size.X) || (!fixedHeight && Offset.Height != size.Y)) UpdateAutoSize();
            }
        }

        protected override void DisabledUpdate()
        {
            Sprite.Update();
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (Sprite == null || Sprite.SpriteFrame == null) return;
            Point frame = FrameSize;
            if (frame.X == 0 || frame.Y == 0) return;

            Color drawColor = new Color(tint.ToVector4() * color.ToVector4());
            if (TutorialFlash)
                drawColor = Color.Lerp(drawColor, Color.White * (drawColor.A / 255f), (float)(Math.Sin(Frames * 0.2) * 0.5 + 0.5) * 0.6f);

            Vector2 stretch = new Vector2(Offset.Width / (float)frame.X, Offset.Height / (float)frame.Y);
            Vector2 scale = Scale.ToVector2() * DrawScale * stretch * SpriteScale;
            Vector2 origin = Sprite.Origin;
            Vector2 location = OverrideDrawPosition && Manager != null
                ? Manager.WorldToCanvas(OverridenPosition) * Scale.ToVector2()
                : Position.Location.ToVector2() * Scale.ToVector2();

            Sprite.Draw(location + origin * scale, drawColor, Rotation, origin, scale, SpriteEffect, null, true);
        }
    }
}
