namespace TopDownEditor.NewUI.Screens.Title {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MonoProtoFramework;
    using MonoProtoFramework.NewUI;
    using MonoProtoFramework.NewSprites;
    using TopDownEditor.NewUI;

    class TitleScreen : UIElementBase
    {
        /// <summary>
        /// Eased scroll amount from 0.8 down to 0, derived from counter each frame.
        /// </summary>
        float scroll                  = 0;
        /// <summary>
        /// Starts at 1.25 and drops by 0.002 per frame once telnerelTime reaches 0.5; values
        /// outside 0..1 are clamped for scroll, and below -0.2 the logo starts.
        /// </summary>
        float counter                 = 0;
        bool fastForward              = false;
        bool pressStart               = false;
        /// <summary>
        /// Splash and overlay timer from 0 to 2; see Update and HDDrawUnique.
        /// </summary>
        float telnerelTime          = 0;
        /// <summary>
        /// Grows 0.015 per frame after the scroll settles; letter i fades in as it passes i*0.2.
        /// </summary>
        float logoTime                = 0;
        float raysColor               = 0;
        Vector2 flowerPos             = new Vector2();
        int buttonFrames              = 0;
        UILabel copyright             = null;
        UISolidColor black            = null;
        UIElementBase newGame         = null;
        UIElementBase continueButton  = null;
        UIElementBase loadGame        = null;
        ElementList buttonList        = null;
        UIElementBase flowers         = null;
        NewSprite telnerel          = null;
        NewSprite rays                = null;
        NewSprite[] logo              = null;
        NewSprite logoSmall           = null;
        GameStateBase gameState       = null;
        /// <summary>
        /// Each layer's Value.X is its parallax factor against scroll and Value.Y a base offset
        /// that Update doubles.
        /// </summary>
        Dictionary<NewSprite, Vector2> art = null;
        bool spokenTitle              = false;

        public TitleScreen(UIElementBase parent, GameStateBase gameState)
            : base(parent, new Rectangle(Point.Zero, new Point(640, 360)), false)
        {
            this.gameState = gameState;
            Root.Cursor.CanBeVisible = false;
            Root.RunHDDraw = true;

            // add art with its scroll offset
            art = new Dictionary<NewSprite, Vector2>();
            // Layers are added back to front with rising scroll factors, and drawing enumerates
            // this dictionary.
            art.Add(new NewSprite("Title", "back"),         new Vector2(0.25f, -123));
            art.Add(new NewSprite("Title", "mountains1"),   new Vector2(0.50f, -123));
            art.Add(new NewSprite("Title", "mountains2"),   new Vector2(0.50f, -123));
            art.Add(new NewSprite("Title", "mountainclouds1"),      new Vector2(0.75f, -123));
            art.Add(new NewSprite("Title", "mountainclouds2"),      new Vector2(0.75f, -123));
            art.Add(new NewSprite("Title", "wicker"),       new Vector2(2.50f, -123));
            rays = new NewSprite("Title", "rays");
            raysColor = 0f;
            art.Add(rays,                                   new Vector2(3, 0));
            art.Add(new NewSprite("Title", "birds1"),       new Vector2(3.25f, 6));
            art.Add(new NewSprite("Title", "birds2"),       new Vector2(3.25f, 6));
            art.Add(new NewSprite("Title", "birds3"),       new Vector2(3.25f, 6));
            art.Add(new NewSprite("Title", "fields"),       new Vector2(3.50f, -123));
            art.Add(new NewSprite("Title", "farm"),         new Vector2(5, -123));
            art.Add(new NewSprite("Title", "forest"),       new Vector2(6.5f, -123));
            art.Add(new NewSprite("Title", "tree1"),        new Vector2(8, -123));
            art.Add(new NewSprite("Title", "tree2"),        new Vector2(8, -123));
            art.Add(new NewSprite("Title", "character"),    new Vector2(12, -123));
            art.Add(new NewSprite("Title", "front1"),       new Vector2(16, -123));
            art.Add(new NewSprite("Title", "front2"),       new Vector2(16, -123));
            art.Add(new NewSprite("Title", "hands"),       new Vector2(22, -123));
            art.Add(new NewSprite("Title", "foreground1"),  new Vector2(30, -126));
            art.Add(new NewSprite("Title", "foreground2"),  new Vector2(30, -126));
            art.Add(new NewSprite("Title", "foreground3"),  new Vector2(30, -126));

            foreach (var p in art)
            {
                // Origin at the centre of a 640x360 frame, doubled in scale and placed around
                // (640,360) in Update.
                p.Key.Origin = new Vector2(320, 180);
                p.Key.SetScale(new Vector2(2f));
            }

            // create title logo
            logo = new NewSprite[7];
            for (int i = 0; i < 7; i++)
            {
                logo[i] = new NewSprite("Title", string.Format("logo{0}", i + 1), 1);
            }

            // create telnerel
            telnerel = new NewSprite("FullScreens", "Telnerel1080", 1);

            // create small logo
            logoSmall = new NewSprite("Title", "logo_small", 1);

            // create ElementList with buttons
            buttonList = new ElementList(this, new Point(32, -32), 156, 1)
                .Align(Aligns.center_bottom) as ElementList;

            // Stays hidden until PressedStart or FastForward.
            copyright = new UILabel(Root, "", new Point(0, 3), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top,
                int.MaxValue, UILabel.WriteStyles.Old, TextStyleEnum.LearningCurve_FontMedium_White_NoDropShadow) {
                    OverrideInnerColor = new Color(234, 217, 187)
                }.Align(Aligns.center_bottomSafe)
                as UILabel;
            copyright.Visible = false;

            // create buttons
            CreateButtons(false);

            // add decorative flowers to selected buttons
            flowers = new UIEmpty(this, new Rectangle(0, 0, 156, 24));
            // Two copies of the same sprite, the second mirrored and right-aligned, frame the
            // 156-wide selected button; Update moves this group.
            new UISprite(flowers, "UI/Misc", "title_button_flowers");
            new UISprite(flowers, "UI/Misc", "title_button_flowers") {
                SpriteEffect = SpriteEffects.FlipHorizontally
            }.Align(Aligns.center_right);

            // hide all the buttons for intro animation
            foreach (UIElementBase child in buttonList.children)
                child.Visible = false;

            // With saves present Continue is preselected; otherwise Continue and Load stay
            // highlightable but disabled until Update sees a slot appear.
            if (SaveSlots.TotalSlots_DoNotSpam > 0)
                Root.ForceSelectElement(continueButton, false);
            else
            {
                continueButton.Disabled = DisabledValues.DisabledButHighlightable;
                if (loadGame != null)
                    loadGame.Disabled = DisabledValues.DisabledButHighlightable;
            }

            // The 0.25 above the clamp gives 125 frames of full scroll (0.8) before the art starts
            // moving.
            counter = 1.25f;
            // Covers the whole element; its colour is set each HD draw from telnerelTime.
            black = new UISolidColor(this, new Rectangle(0, 0, Offset.Width, Offset.Height), Color.Black);
        }

        public void CreateButtons(bool fromLanguageChange)
        {
            // Cleared first so a language change replaces the buttons instead of adding a second
            // set.
            buttonList.RemoveAllChildren();

            newGame = AddButton(TextManager.Get("UI_Title_NewGame"), () => TitleScreens.DisplayNewGame(gameState));
            continueButton = AddButton(TextManager.Get("UI_Title_Continue"), () => SaveSlots.Continue(gameState));
            loadGame = AddButton(TextManager.Get("UI_Title_Load"), () => TitleScreens.DisplaySaveSlots(gameState));
            // After a language change the settings button is selected again.
            UIElementBase selected = AddButton(TextManager.Get("UI_Settings_Settings"), () => OptionsMenu.Options(true));
            AddButton(TextManager.Get("UI_Exit"), DisplayExit);

            copyright.SetText(TextManager.Get("UI_Title_Copyright"));

            if (fromLanguageChange) Root.ForceSelectElement(selected, false);
        }

        /// <summary>
        /// Width 156 matches buttonList and the flowers group.
        /// </summary>
        UIElementBase AddButton(string text, Action action)
        {
            TitleButton button = new TitleButton(buttonList, text, Point.Zero, 156, action);
            buttonList.AddElement(button);
            return button;
        }

        protected override void Update()
        {
            // The splash fades slowly up to 1 and then faster up to 2. The draw code uses
            // telnerelTime-1 as fade progress, giving 0 to 1 over that second stage.
            if (telnerelTime < 1f)
                telnerelTime += 0.005f;
            else if (telnerelTime < 2f)
                telnerelTime += 0.015f;

            // Input is ignored until the splash is halfway faded (about 233 frames).
            if (telnerelTime > 1.5f)
            {
                if (BaseGame.WasAnyKeyPressed() || BaseGame.mouseInput.MouseLeftButtonJustPressed ||
                    BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Start) ||
                    BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A) ||
                    BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.B) ||
                    BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.X) ||
                    BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Y))
                {
                    // While the art is still scrolling, the first press skips ahead; once it has
                    // settled or been skipped, a press shows the buttons, only once.
                    if (!fastForward && scroll != 0f)
                        FastForward();
                    else
                    {
                        if (!pressStart) PressedStart();
                    }
                }
            }

            // check continue button disabled state
            if (continueButton.Disabled == DisabledValues.DisabledButHighlightable)
            {
                if (SaveSlots.TotalSlots_DoNotSpam > 0)
                {
                    continueButton.Disabled = DisabledValues.None;
                    loadGame.Disabled = DisabledValues.None;
                }
            }

            // first part of title screen, before pressing a key to continue
            if (telnerelTime >= 0.5f) counter -= 0.002f;

            // Cosine ease of the clamped counter; e.g. counter 0.5 gives (1 - cos(pi/2))/2 = 0.5,
            // scaled to 0.4.
            scroll = (1 - (float)Math.Cos(MathHelper.Clamp(counter, 0f, 1f) * MathHelper.Pi)) / 2;
            scroll = MathHelper.Clamp(scroll, 0f, 1f) * 0.8f;

            float opposite = 1 - scroll;
            float sub      = scroll * 256;  // extra offset to sub from y scroll
            float rotate   = scroll / 5;    // rotation in radians

            // update each art item to scroll
            foreach (var p in art)
            {
                // Vertical offset = scroll*factor*100 + baseY*2 + scroll*256. For fields (3.5,
                // -123) at scroll 0.8 this is 280 - 246 + 204.8 = 238.8, so y = 598.8; at rest it
                // is -246, so y = 114.
                p.Key.Update(new Vector2(0, scroll * p.Value.X * 100 + p.Value.Y * 2 + sub) +
                    new Vector2(640, 360));
            }

            // Reached 100 frames after the scroll comes to rest.
            if (counter <= -0.2f)
            {
                buttonFrames++;
                logoTime += 0.015f;
            }

            // The rays fade in once the art is at rest, reaching full white after 100 frames.
            if (scroll == 0f)
                raysColor += 0.01f;

            rays.Color = Color.White * raysColor;

            // update small logo to match 2D screen position
            logoSmall.Update(new Vector2(780, 420));

            // flower animation
            if (Root.SelectedElement != null)
            {
                // Moves 30% of the remaining distance each frame toward the selected element plus
                // its animation offset; a 100-unit gap becomes 70 on the next frame.
                flowerPos += ((Root.SelectedElement.Position.Location.ToVector2() +
                    Root.SelectedElement.AnimateOffset) - flowerPos) * 0.3f;
                flowers.Visible = Root.SelectedElement.Visible;
            }
            else
            {
                flowers.Visible = false;
            }
            flowers.Offset.Location = flowerPos.ToPoint();
            flowers.UpdatePosition();
        }

        void PressedStart()
        {
            pressStart = true;
            copyright.Visible = true;

            // show buttons
            for (int i = 0; i < buttonList.children.Count; i++)
            {
                buttonList.children[i].AnimateIn(AnimationTypes.SlideDown, 1f - (i / 20f),
                    3f, i);
            }
        }

        /// <summary>
        /// skip slow title animation
        /// </summary>
        void FastForward()
        {
            // Does nothing once the scroll counter has already run out.
            if (fastForward || counter <= 0) return;

            // The next Update then computes scroll 0. logoTime 10000 is past every letter's delay,
            // so all letters show fully, and telnerelTime 2 clears the overlay and splash.
            counter = 0;
            logoTime = 10000;
            telnerelTime = 2;
            copyright.Visible = true;

            fastForward = true;
        }

        /// <summary>
        /// Opens the exit prompt on a new root, with an exit button, a cancel button and hide on
        /// outside click.
        /// </summary>
        void DisplayExit()
        {
            var box = new PopUpBoxPrefab(Manager.AddNewRoot(false, true, true), "UI_Title_ExitDesktop",
                UIRoot.ClickOutsideActions.Hide, false, UINineSlice.Types.Message_Generic, 320);

            box.AddButton("UI_Exit", BaseGame.RecordTimeTakenAndExit);
            box.AddCancelButton();
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            Rectangle renderRectangle = Renderer.RenderRectangle;

            foreach (var p in art)
                p.Key.Draw();

            // When another root covers the title, the small logo is drawn in the low-resolution
            // pass instead of the HD letters.
            if (!Root.IsCurrentRootOrOverlay) {
                // draw small logo when not on the title
                logoSmall.Draw();
            }
        }

        /// <summary>
        /// Overrides the base late draw with nothing.
        /// </summary>
        protected override void LateDraw(BaseGame game, Color color)
        {
            return;
        }

        protected override void HDDrawUnique()
        {
            // The HD splash, overlay and logo only draw while this root is current or an overlay.
            if (!Root.IsCurrentRootOrOverlay) return;

            // draw pixel count
            float scale = Renderer.ScreenSize.X / 1920f;
            // Fits a 1920x1500 area; e.g. a 1920x1080 screen gives min(1, 0.72) = 0.72.
            scale = Math.Min(scale, Renderer.ScreenSize.Y / 1500f);

            // Lerp clamps its amount, so the overlay stays black until telnerelTime passes 1 and
            // is clear at 2.
            black.Color = Color.Lerp(Color.Black, Color.Transparent, telnerelTime - 1f);

            // Centred on screen with alpha 1 - (telnerelTime - 1): opaque until 1, half at 1.5,
            // gone at 2.
            telnerel.SpriteFrame.Draw(Renderer.ScreenOffset.ToVector2() + Renderer.ScreenSize.ToVector2() / 2,
                Renderer.StaticSpriteBatch, Color.White * (1 - (telnerelTime - 1f)),
                0f, telnerel.SpriteFrame.Frame.Size.ToVector2() / 2, new Vector2(scale), SpriteEffects.None);

            // draw logo
            float timer = Root.Frames / 30f;

            for (int i = 0; i < logo.Length; i++)
            {
                SpriteFrame frame = logo[i].SpriteFrame;

                // Per-letter bob amplitude in 0..1, fixed for each index.
                float speed = (float)Math.Abs(Math.Cos(i * 6.4f));

                // Letters bob about y 420 with a 1.75-radian phase step between neighbours, before
                // conversion to screen resolution.
                var pos = new Vector2(780, 420 + (float)Math.Sin(timer + i * 1.75f) * speed);

                // ==== LETTER HANDLING ====
                pos /= Renderer.Scale; // convert to screen res
                pos += Renderer.ScreenOffset.ToVector2(); // add screen offset

                // Quarter size relative to the renderer scale.
                var scaleHD = Vector2.One / Renderer.Scale * 0.25f;

                float cos = (float)Math.Cos(Root.Frames * 0.02f);

                Vector2 swayOffset = -frame.Offset.ToVector2();

                // draw the logo on scroll
                float timeModified = logoTime - i * 0.2f;
                
                // Records, once, that letter index 5 has begun to appear; it is never reset.
                if (i == 5 && timeModified > 0 && !spokenTitle) {
                    spokenTitle = true;
                }
                
                logo[i].SpriteFrame.Draw(pos, Renderer.StaticSpriteBatch,
                    Color.White * MathHelper.Clamp(timeModified, 0f, 1f),
                    0f,
                    swayOffset,
                    scaleHD, SpriteEffects.None);
            }
        }

        /// <summary>
        /// Menu entry 26 units high, with a three-slice background and centred label;
        /// UIFeature_Pressable raises Clicked, which runs the given action. Each Update shifts the
        /// background down one unit while held and swaps to the selected sprite while this button
        /// is selected.
        /// </summary>
        class TitleButton : UIElementBase
        {
            UIFeature_Pressable press = null;
            ThreeSlice ts = null;

            public TitleButton(UIElementBase parent, string text, Point offset, int width, Action action)
                : base(parent, new Rectangle(offset.X, offset.Y, width, 26), true)
            {
                this.ts = new ThreeSlice(this, "UI/ThreeSlice", "title_button", Point.Zero, width);

                new UILabel(ts, text, new Point(0, 4), UILabel.TextHAlignments.Center,
                    UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Old,
                    TextStyleEnum.Generic25White)
                    .Align(Aligns.center);

                press = AddFeature(new UIFeature_Pressable(this)) as UIFeature_Pressable;
                press.Clicked += action;
            }

            protected override void Update()
            {
                ts.Offset.Y = press.State == UIFeature_Pressable.States.Held ? 1 : 0;
                ts.SetSprite(IsSelfSelected ? "title_button_selected" : "title_button");
            }
        }
    }
}
