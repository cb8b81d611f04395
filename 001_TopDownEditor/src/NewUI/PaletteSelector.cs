/*
 * A horizontal picker over the rows of one palette column; each slot shows a preview sprite
 * recoloured with that row's palette swap inside a box. Value is the chosen row index. It changes
 * when a slot is clicked with the mouse, or through the Left and Right actions, which move it one
 * step without wrapping. Update runs each frame to find the hovered slot, apply clicks and choose
 * box sprites for the selected, default, hovered and plain slots. DefaultValue only marks a slot
 * visually and stays -1, marking none, until SetDefault is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    class PaletteSelector : UIElementBase
    {
        public int Value { get; private set; }
        public int DefaultValue { get; private set; } = -1;
        /// <summary>
        /// The hovered row while the mouse is over a slot, otherwise Value.
        /// </summary>
        public int ValueOrHover
        {
            get
            {
                if (hover < 0)
                {
                    return Value;
                }
                return hover;
            }
        }

        private int max;
        private int hover;

        private UISprite arrowLeft, arrowRight;

        private UIFeature_Pressable pressableLeft, pressableRight, pressableClick;

        private UISprite[] boxes, previews;

        public PaletteSelector(UIElementBase parent, Point offset, string palette, string column)
            : base(parent, new Rectangle(offset.X, offset.Y, 0, 16))
        {
            PaletteSwapInstance instance = new PaletteSwapInstance(palette);
            CursorInflate = 1;
            max = instance.GetCollectionRowsLength(column);
            // 14 pixels per slot plus 24 for the arrows, e.g. 5 rows give a width of 94.
            Offset.Width = max * 14 + 24;
            boxes = new UISprite[max];
            previews = new UISprite[max];
            for (int a = 0; a < max; a++)
            {
                previews[a] = new UISprite(this, "UI/PaletteSelector/Previews", palette + "_" + column, new Point(14 + a * 14, 3));
                // Each preview gets its own swap instance set to row a of the column, so each slot
                // shows a different row.
                PaletteSwapInstance paletteSwapInstance = new PaletteSwapInstance(palette);
                paletteSwapInstance.Set(column, a);
                previews[a].Sprite.PaletteSwap = paletteSwapInstance;

                // Boxes sit 3 pixels left of and above their preview so they frame it.
                boxes[a] = new UISprite(this, "UI/PaletteSelector", "box_small", new Point(11 + a * 14, 0));
            }

            arrowLeft = new UISprite(this, "UI/PaletteSelector", "arrow", new Point(0, 2)).Align(Aligns.Left) as UISprite;
            arrowRight = new UISprite(this, "UI/PaletteSelector", "arrow", new Point(0, 2)).Align(Aligns.Right) as UISprite;
            arrowRight.Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;

            BlockScrolling(Directions.Left);
            BlockScrolling(Directions.Right);

            pressableClick = AddFeature(new UIFeature_Pressable(this, Actions.Accept)) as UIFeature_Pressable;
            pressableClick.DownClicked += delegate
            {
                SoundManager.Play("UI-ButtonDown");
            };

            pressableLeft = AddFeature(new UIFeature_Pressable(this, Actions.Left)) as UIFeature_Pressable;
            pressableLeft.Clicked += SelectLeft;
            pressableRight = AddFeature(new UIFeature_Pressable(this, Actions.Right)) as UIFeature_Pressable;
            pressableRight.Clicked += SelectRight;
        }

        public void SetDefault(int value)
        {
            DefaultValue = value;
            Value = value;
        }

        protected override void Update()
        {
            // Arrows appear only when the mouse is not in use; with the mouse, slots are clicked
            // directly.
            if (!Manager.UsingMouse)
            {
                arrowLeft.Visible = true;
                arrowRight.Visible = true;
            }
            else
            {
                arrowLeft.Visible = false;
                arrowRight.Visible = false;
            }

            if (Manager.UsingMouse && MouseOver())
            {
                // Slots begin at x 14 and are 14 wide: x 40 gives (40 - 14) / 14 = 1, and
                // positions over the arrows clamp to the first or last slot.
                hover = MathHelper.Clamp((MousePositionInside.X - 14) / 14, 0, max - 1);
            }
            else
            {
                hover = -1;
            }

            // A click with no hover keeps the current Value.
            if (pressableClick.ClickedThisFrame)
            {
                // Clicks are applied here, after hover is known for this frame; DownClicked only
                // plays the press sound.
                Value = hover >= 0 ? hover : Value;

                SoundManager.PlaySound("UI-ButtonUp");
            }

            for (int a = 0; a < max; a++)
            {
                // The default slot uses its own sprites so it stays marked when not selected; a
                // selected slot shows the plain box either way.
                if (DefaultValue == a)
                {
                    boxes[a].SetSprite("UI/PaletteSelector", a == Value ? "box" : "box_small_default");
                }
                else
                {
                    boxes[a].SetSprite("UI/PaletteSelector", a == Value ? "box" : "box_small");
                }

                // While pressed, the hovered box and its preview drop one pixel; they are
                // recomputed from OriginalOffset each frame, so the nudge clears on release.
                boxes[a].Offset.Y = boxes[a].OriginalOffset.Y + ((hover == a && pressableClick.State == UIFeature_Pressable.States.Pressed) ? 1 : 0);
                previews[a].Offset.Y = previews[a].OriginalOffset.Y + ((hover == a && pressableClick.State == UIFeature_Pressable.States.Pressed) ? 1 : 0);
            }

            // Runs after the loop so the hover sprite overrides the one set above; the selected
            // slot keeps its box.
            if (hover >= 0 && hover != Value)
            {
                boxes[hover].SetSprite("UI/PaletteSelector", DefaultValue == hover ? "box_hover_default" : "box_hover");
            }
        }

        /// <summary>
        /// Stops at row 0 without wrapping; the sound and bounce happen only when Value moves.
        /// </summary>
        private void SelectLeft()
        {
            if (Value > 0)
            {
                Value--;

                SoundManager.PlaySound("UI-ButtonUp");
                arrowLeft.Bounce(new Vector2(-1, 0), 1.5f);
            }
        }

        /// <summary>
        /// The upper bound is max - 1, the last row.
        /// </summary>
        private void SelectRight()
        {
            if (Value < max - 1)
            {
                Value++;

                SoundManager.PlaySound("UI-ButtonUp");
                arrowRight.Bounce(new Vector2(1, 0), 1.5f);
            }
        }
    }
}
