/*
 * Drives an animated knife over a chopping board once per frame. It reads the accept key, the tab
 * keys or the left mouse button to decide whether the knife is down. It then moves Drop toward the
 * board or back up, and eases the knife's X toward a target. Straight boards slice Choppables at
 * full drop and sweep the knife across on their own during the Moving step; angled boards lock
 * onto the nearest choppable and chop it on impact; swiping boards pass knife movement to
 * Board.Swipe. Fields carry state between frames, so Update runs in a fixed order: capture
 * previous values, read input and sounds, move, impact and slice, then set the sprite's frame and
 * placement.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Cooking
{
    class FilletKnife : UIElementBase
    {
        private const string SpriteGroup = "UI_Cooking/Chopping";
        /// <summary>
        /// Frames of the angled pre-chop animation before the knife starts dropping; Update steps
        /// angledPreChop from 1 to 4 and lerps the frame by sin(k/4·π), giving about 0.71, 1, 0.71,
        /// then 0.
        /// </summary>
        private const int AngledPreChopAmount = 4;
        public enum KnifeMoves { Initial, Moving, End };

        /// <summary>
        /// Drop runs from 0 (raised) to this value (fully down); landing exactly on it triggers the
        /// impact sound and, on straight boards, the slice.
        /// </summary>
        public const float MaxDrop = 64;
        /// <summary>
        /// Frames spent in KnifeMoves.End; the knife returns to Initial once this passes 30, so it
        /// rests for 31 frames.
        /// </summary>
        private int waitAtEnd = 0;
        Microsoft.Xna.Framework.Audio.SoundEffectInstance downSoundEffect;
        Microsoft.Xna.Framework.Audio.SoundEffectInstance scrapeSoundEffect;
        NewSprite sprite;
        /// <summary>
        /// Blend weight from 0 to 1 that moves by 0.15 per frame while chopping, so it goes from
        /// empty to full in seven frames, and feeds the sprite's frame lerp.
        /// </summary>
        float tilt = 0;
        float accelerate = 0;
        /// <summary>
        /// Where the knife is heading horizontally; KnifePos closes half the gap to it each frame
        /// after the first five.
        /// </summary>
        float targetKnifePos = 0;
        /// <summary>
        /// Knife X at the moment of pressing, after shunting; swiping passes it to Board.Swipe as
        /// the stroke's start.
        /// </summary>
        float originalKnifePos = 0;
        Point mouseDownPos;
        /// <summary>
        /// Choppable that FindTargetKnifePosY locked onto; it is chopped when the knife lands, and
        /// it is null when nothing is in reach.
        /// </summary>
        AngledChoppable closestAngledChoppable;
        /// <summary>
        /// Equals 32; used as the resting Drop while waiting and as the level above which the
        /// scrape sound is heard.
        /// </summary>
        public static float HalfMaxDrop
        {
            get { return MaxDrop / 2; }
        }
        public ChoppingBoard Board { get; private set; }
        public KnifeMoves KnifeMove { get; set; }
        public float Drop { get; private set; }
        public float PreviousKnifePos { get; private set; }
        public float KnifePos { get; private set; }
        /// <summary>
        /// Vertical lift toward an angled choppable, eased from targetKnifePosY; it is added to the
        /// displayed drop only on angled boards while chopping, when KnifeMove is not Moving.
        /// </summary>
        public float KnifePosY { get; private set; }
        public float TargetKnifePos {
            get { return targetKnifePos; }
        }
        /// <summary>
        /// Per-frame advance in the straight Moving step: it grows by 0.35 up to 2, and shrinks by
        /// 0.2 toward 0 once past Board X + 84.
        /// </summary>
        float knifeSpeed;
        /// <summary>
        /// Set once a slice lands during a press, so Slice and Squish stop acting; cleared on every
        /// frame the knife is up.
        /// </summary>
        bool madeSlice = false;
        /// <summary>
        /// Limits the impact sound and the angled chop to one per press; cleared on release.
        /// </summary>
        bool impacted = false;
        int angledPreChop = 0;
        float targetKnifePosY;
        /// <summary>
        /// Knife X stays between Board X − 86 and Board X + 96; for a board at X 200 that range is
        /// 114 to 296.
        /// </summary>
        private int MinimumKnifeX {
            get { return Board.Position.X - 86; }
        }
        private int MaximumKnifeX {
            get { return Board.Position.X + 96; }
        }
        /// <summary>
        /// Whether the last press ended with a choppable hit; the Moving step reads it to raise
        /// fish more slowly, by 4 instead of 8 per frame.
        /// </summary>
        bool choppableHitLastDown = false;
        public bool Down { get; private set; }
        public Choppable ChoppableHit { get; private set; }
        /// <summary>
        /// Both checks allow a margin rather than needing Drop at exactly 64 or 0.
        /// </summary>
        public bool FullyDown { get { return Down && Drop >= 63; } }
        public bool FullyRaised { get { return !Down && Drop <= 2; } }
        public bool PreviousKnifeDown { get; private set; }

        /// <summary>
        /// Starts the looping scrape sound at once and keeps it for the knife's lifetime; Update
        /// only adjusts it while swiping, and OnClose stops it.
        /// </summary>
        public FilletKnife(ChoppingBoard parent) : base(parent)
        {
            sprite = new NewSprite(SpriteGroup, "knife_vertical_chop_0", 2);
            sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
            sprite.SetAnimation(SpriteGroup, "knife_vertical_chop");
            Board = parent;
            scrapeSoundEffect = SoundManager.PlayLoopingSound("ApothecaryScrape");
            OnClose += () => {
                scrapeSoundEffect.Stop();
            };
        }

        protected override void Update()
        {
            // Captured before anything changes, so press and release edges and swipe movement are
            // measured against the last frame.
            PreviousKnifeDown = Down;
            PreviousKnifePos = KnifePos;
            // Straight boards read input only while swiping or in the Moving step; if the target
            // lies outside the allowed X range, Down keeps last frame's value.
            if ((Board.Type == ChoppingBoard.Types.Straight && Board.State == ChoppingBoard.States.Chopping && KnifeMove == KnifeMoves.Moving) ||
                Board.State == ChoppingBoard.States.Swiping)
            {
                if(Board.State == ChoppingBoard.States.Swiping || (targetKnifePos > MinimumKnifeX && targetKnifePos < MaximumKnifeX))
                {
                    Down = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_ACCEPT) ||
                        GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_SECONDARYTAB_NEXT)||
                        GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_SECONDARYTAB_PREV)||
                        BaseGame.mouseInput.mouseLeftPressed;
                }
            }
            else if (Board.Type == ChoppingBoard.Types.Angled)
            {
                // Angled presses are latched: input is re-read only when the knife is up or Drop
                // reached MaxDrop on the previous frame, so letting go mid-drop still finishes the
                // chop.
                if(Board.State == ChoppingBoard.States.None)
                {
                    Down = false;
                }
                else if(!Down || Drop == MaxDrop)
                {
                    if (Board.State == ChoppingBoard.States.Swiping || (targetKnifePos > MinimumKnifeX && targetKnifePos < MaximumKnifeX))
                    {
                        Down = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_ACCEPT) ||
                            GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_SECONDARYTAB_NEXT) ||
                            GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_SECONDARYTAB_PREV) ||
                            BaseGame.mouseInput.mouseLeftPressed;
                    }
                }
            }
            else
            {
                // Every other case, such as straight chopping outside the Moving step or a waiting
                // straight board, keeps the knife up.
                Down = false;
            }
            if (!Down)
            {
                // Release edge: stops the down sound, records whether a choppable was hit, and
                // plays the honey lift-off sound.
                if (PreviousKnifeDown)
                {
                    if (downSoundEffect != null)
                    {
                        downSoundEffect.Stop();
                        downSoundEffect = null;
                    }
                    choppableHitLastDown = ChoppableHit != null;
                    if (ChoppableHit != null)
                    {
                        switch (ChoppableHit.Sound)
                        {
                            case "honey":
                                SoundManager.Play("Cooking_Chop_Honey_Up");
                                break;
                        }
                        ChoppableHit = null;
                    }
                }
                // Reset on every up frame, so the next press can impact again and replays the
                // angled pre-chop.
                impacted = false;
                angledPreChop = 0;
            }
            if (!PreviousKnifeDown && Down)
            {
                // Press edge: the target is first pushed clear of choppables, so the stored start
                // and the preview slices below use the adjusted position.
                targetKnifePos = ShuntAsideOfChoppables(targetKnifePos, Board.State == ChoppingBoard.States.Swiping);
                originalKnifePos = targetKnifePos;
                if (Board.State == ChoppingBoard.States.Chopping)
                {
                    for (int a = 0; a < Board.Choppables.Count; a++)
                    {
                        // Each choppable is asked with AttemptSlice's third argument set to true;
                        // any success starts a down sound chosen by Sound.
                        if (Board.Choppables[a].AttemptSlice(this, targetKnifePos, true))
                        {
                            switch (Board.Choppables[0].Sound)
                            {
                                case "meat":
                                    downSoundEffect = SoundManager.Play("Cooking_Chop_Meat");
                                    break;
                                case "honey":
                                    downSoundEffect = SoundManager.Play("Cooking_Chop_Honey_Down");
                                    break;
                                case "lettuce":
                                case "carrot":
                                    downSoundEffect = SoundManager.Play("Cooking_Chop_Carrot_Down");
                                    break;
                            }
                        }
                    }
                    if (Board.State == ChoppingBoard.States.Swiping)
                    {
                        KnifePos = TargetKnifePos;
                        PreviousKnifePos = KnifePos;
                    }
                }
            }
            switch (Board.State)
            {
                case ChoppingBoard.States.Swiping:
                    // The swipe target follows the mouse or stick even while the knife is up.
                    targetKnifePos = MouseTargetKnifePos();
                    if (Drop >= HalfMaxDrop)
                    {
                        // Scrape loudness and pitch follow horizontal speed: moving 4 units in a
                        // frame gives volume 0.5 and pitch 0.05; volume saturates at 8 units and
                        // pitch at 20.
                        scrapeSoundEffect.Volume = MathHelper.Clamp(Math.Abs(PreviousKnifePos - targetKnifePos) / 8f, 0, 1);
                        scrapeSoundEffect.Pitch = MathHelper.Clamp(Math.Abs(PreviousKnifePos - targetKnifePos) / 80f, 0, 0.25f);
                    }
                    else
                    {
                        scrapeSoundEffect.Volume = 0;
                    }
                    break;
            }
            if (Down)
            {
                // Angled presses first play the four-frame pre-chop animation; Drop does not
                // change until it finishes.
                if(Board.Type == ChoppingBoard.Types.Angled && angledPreChop < AngledPreChopAmount)
                {
                    if(angledPreChop == 0)
                    {
                        sprite.SetAnimation(SpriteGroup, "knife_vertical_pre");
                    }
                    angledPreChop++;
                    sprite.Animation.SetFrameLerp((float)Math.Sin((angledPreChop / (float)AngledPreChopAmount) * Math.PI), sprite);
                }
                else
                {
                    sprite.SetAnimation(SpriteGroup, "knife_vertical_chop");
                    switch (Board.State)
                    {
                        case ChoppingBoard.States.Chopping:
                            if (Board.Type == ChoppingBoard.Types.Straight)
                            {
                                // Straight knives fall 4 per frame, so from the resting 32 they
                                // reach 64 in eight frames; angled knives fall twice as fast.
                                Drop = Math.Min(Drop + 4, MaxDrop);
                            }
                            else
                            {
                                Drop = Math.Min(Drop + 8, MaxDrop);
                            }
                            if (!madeSlice)
                            {
                                // Until the slice lands, every choppable is squished by the
                                // fraction of the drop, for example 0.75 at Drop 48.
                                foreach (var choppable in Board.Choppables)
                                {
                                    choppable.Squish(targetKnifePos, Drop / MaxDrop);
                                }
                            }
                            break;
                        case ChoppingBoard.States.Swiping:
                            // Swiping presses only to 51.2 (1.6 × 32), below MaxDrop, so a swipe
                            // never triggers an impact.
                            Drop = Math.Min(Drop + 8, HalfMaxDrop * 1.6f);
                            break;
                    }
                }
            }
            else
            {
                // While the knife is up, the vertical lift target is zero and the next press may
                // slice again.
                targetKnifePosY = 0;
                sprite.SetAnimation(SpriteGroup, "knife_vertical_chop");
                madeSlice = false;
                var chopperPos = Board.Position;
                // The rest position is Board X − 96, and 32 further left while chopping.
                var midPoint = chopperPos.Location.ToVector2().X - 32 - 64;
                switch (Board.State)
                {
                    case ChoppingBoard.States.Waiting:
                        targetKnifePos = midPoint;
                        // Waiting eases Drop 10% of the way to 32 each frame, for example from 0
                        // to 3.2, then 6.08.
                        Drop += (HalfMaxDrop - Drop) * 0.1f;
                        break;
                    case ChoppingBoard.States.Swiping:
                        Drop += (0 - Drop) * 0.1f;
                        break;
                    case ChoppingBoard.States.Chopping:
                        midPoint -= 32;
                        switch (Board.Type)
                        {
                            case ChoppingBoard.Types.Straight:
                                switch (KnifeMove)
                                {
                                    case KnifeMoves.Initial:
                                        targetKnifePos = midPoint;
                                        // Either the accept action or a fresh left click within
                                        // 128 units of the knife starts the sweep.
                                        if (Root.ActionDownOnly(UIManagerBase.Actions.Accept))
                                        {
                                            KnifeMove = KnifeMoves.Moving;
                                        }
                                        if(Vector2.Distance(MousePosition.ToVector2(), Position.Location.ToVector2()) < 128 && BaseGame.mouseInput.MouseLeftButtonJustPressed)
                                        {
                                            KnifeMove = KnifeMoves.Moving;
                                        }
                                        // With more than two pieces, those wider than 32 flash
                                        // until the sweep begins, and stop on the frame it starts.
                                        if(Board.Choppables.Count > 2)
                                        {
                                            foreach (var choppable in Board.Choppables)
                                            {
                                                choppable.Flashing = KnifeMove != KnifeMoves.Moving && choppable.WorldWidth > 32;
                                            }
                                        }
                                        break;
                                    case KnifeMoves.Moving:
                                        float halfChopperWidth = 32;
                                        // Past Board X + 84 the knife brakes, and reaching speed 0
                                        // ends the sweep; it only advances while Drop is below 48,
                                        // so pressing pauses it.
                                        if (targetKnifePos > Board.Position.X + 84)
                                        {
                                            knifeSpeed = Math.Max(knifeSpeed - 0.2f, 0);
                                            if (knifeSpeed <= 0)
                                            {
                                                KnifeMove = KnifeMoves.End;
                                            }
                                        }
                                        else
                                        {
                                            knifeSpeed = Math.Min(knifeSpeed + 0.35f, 2);
                                        }
                                        if (Drop < halfChopperWidth * 1.5f)
                                        {
                                            targetKnifePos += knifeSpeed;
                                        }
                                        else
                                        {
                                            knifeSpeed = 0;
                                        }
                                        // Between cuts the knife rises back to 32; a Drop already
                                        // below 32 jumps straight to it.
                                        if (choppableHitLastDown && Component_Inventory.MatchesFilter(Board.Choppables[0].Ingredient, FilterForItems.FISH, false))
                                        {
                                            Drop = Math.Max(Drop - 4f, 32);
                                        }
                                        else
                                        {
                                            Drop = Math.Max(Drop - 8f, 32);
                                        }
                                        break;
                                    case KnifeMoves.End:
                                        waitAtEnd++;
                                        if (waitAtEnd > 30)
                                        {
                                            KnifeMove = KnifeMoves.Initial;
                                            waitAtEnd = 0;
                                        }
                                        break;
                                }
                                break;
                            default:
                                targetKnifePos = midPoint;
                                break;
                            case ChoppingBoard.Types.Angled:
                                // Angled boards follow the pointer, then FindTargetKnifePosY may
                                // snap X onto a choppable; Drop falls by 16 per frame to no lower
                                // than 32.
                                targetKnifePos = MouseTargetKnifePos();
                                FindTargetKnifePosY();
                                Drop = Math.Max(Drop - 16, 32);
                                break;
                        }
                        break;
                }
            }
            //Smooth target
            if (Root.Frames < 5)
            {
                // For the first five frames the knife jumps straight to its targets instead of
                // easing from its starting values.
                KnifePos = targetKnifePos;
                KnifePosY = targetKnifePosY;
            }
            else
            {
                // Afterward each frame closes half the gap: a 40-unit gap becomes 20, then 10.
                KnifePos += (targetKnifePos - KnifePos) * 0.5f;
                KnifePosY += (targetKnifePosY - KnifePosY) * 0.5f;
            }

            // Drop is clamped to 0..MaxDrop before any Drop == MaxDrop test.
            Drop = MathHelper.Clamp(Drop, 0, MaxDrop);
            // Only angled boards chop here, and only when FindTargetKnifePosY left a locked
            // choppable.
            if (Down && !impacted && Drop == MaxDrop)
            {
                SoundManager.PlaySound("ApothecaryChopWood", 1, 0, false);
                impacted = true;
                if(Board.Type == ChoppingBoard.Types.Angled && closestAngledChoppable != null)
                {
                    closestAngledChoppable.Chop();
                }
            }
            if(Board.Type == ChoppingBoard.Types.Straight)
            {
                switch (Board.State)
                {
                    case ChoppingBoard.States.Chopping:
                        // Straight boards call Slice on every fully-down frame, but it returns
                        // early once madeSlice is set.
                        if (Down && Drop >= MaxDrop)
                        {
                            Slice();
                        }
                        break;
                    case ChoppingBoard.States.Swiping:
                        if (Down)
                        {
                            // On each down frame, Board.Swipe receives the press-time start plus
                            // last and current knife X.
                            Board.Swipe(this.originalKnifePos, this.PreviousKnifePos, this.KnifePos);
                        }
                        break;
                }

            }
            //Tilt
            if (Board.State == ChoppingBoard.States.Chopping)
            {
                if (Board.Type == ChoppingBoard.Types.Straight)
                {
                    // Straight boards tilt while sweeping; angled boards tilt while pressed.
                    tilt = MathHelper.Clamp(tilt + (KnifeMove == KnifeMoves.Moving ? +0.15f : -0.15f), 0, 1);
                }
                else
                {
                    tilt = MathHelper.Clamp(tilt + (Down ? +0.15f : -0.15f), 0, 1);
                }
            }
            else
            {
                tilt = 0;
            }
            if(Board.Type == ChoppingBoard.Types.Straight)
            {
                // The straight frame mixes tilt with drop, so tilt 1 at Drop 32 gives 0.5; angled
                // boards skip this while the pre-chop animation sets the frame.
                sprite.Animation.SetFrameLerp(tilt - Drop / MaxDrop, sprite);
            }
            else if(!Down || angledPreChop >= AngledPreChopAmount)
            {
                sprite.Animation.SetFrameLerp(tilt / 2f, sprite);
            }

            switch(Board.Type)
            {
                case ChoppingBoard.Types.Straight:
                case ChoppingBoard.Types.Angled:
                    float offset = 0;
                    float drop = Drop;
                    switch (Board.State)
                    {
                        case ChoppingBoard.States.Chopping:
                            if (KnifeMove != KnifeMoves.Moving)
                            {
                                if (Board.Type == ChoppingBoard.Types.Straight)
                                {
                                    // Idle knives bob. Straight knives add ±2 to Drop. Angled
                                    // knives sit around 8 + Drop/1.5, with a wobble that shrinks
                                    // as Drop nears MaxDrop, lifted by KnifePosY.
                                    drop = Drop + (float)Math.Sin(Root.Frames * 0.1f) * 2;
                                }
                                else
                                {
                                    drop = 8 + Drop / 1.5f + (float)Math.Sin(Root.Frames * 0.05f) * (1 - Drop / MaxDrop) * 3 + KnifePosY;
                                }
                            }
                            // Over the last 16 units of Drop the sprite is pulled up by as much as
                            // 32: Drop 48 gives 0, Drop 56 about −9.4, and Drop 64 gives −32.
                            offset = MathHelper.Clamp((Drop - 48) / 16, 0, 1);
                            offset = (float)(Math.Cos(offset * (Math.PI / 2)) - 1) * 32;
                            break;
                        case ChoppingBoard.States.Swiping:
                            // Swiping shows the knife half as deep, starting from 32.
                            drop = HalfMaxDrop + drop / 2;
                            break;
                    }
                    // Positions are doubled when placed, with X rounded to a whole value; Y sits
                    // 144 above twice the board's Y plus twice the drop.
                    sprite.Update(new Vector2(
                        (float)Math.Round(KnifePos * 2 - 1),
                        Board.Position.Y * 2 - 144 + drop * 2 + offset
                        ));
                    break;
            }
            if(Manager.TutorialActive)
            {
                // During a tutorial the knife is outlined in white, flashing with the manager's
                // flasher.
                sprite.SetOutline(Color.White, Manager.TutorialFlasher, true);
            }
            else
            {
                sprite.ClearOutline();
            }
        }
        /// <summary>
        /// Slices at the target with the first choppable that accepts it. It records that piece as
        /// ChoppableHit, brings the knife to the top, lets the board spread pieces around the cut,
        /// and stops the down sound; only one slice lands per press.
        /// </summary>
        private void Slice()
        {
            if(madeSlice)
            {
                return;
            }
            for (int a = 0; a < Board.Choppables.Count; a++)
            {
                if (Board.Choppables[a].AttemptSlice(this, targetKnifePos))
                {
                    ChoppableHit = Board.Choppables[a];
                    madeSlice = true;
                    Board.BringChildToTop(this);
                    Board.SpreadChoppables(TargetKnifePos);
                    if (downSoundEffect != null)
                    {
                        downSoundEffect.Stop();
                        downSoundEffect = null;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Picks, among choppables that can be chopped, the one nearest in X, with ties keeping the
        /// earlier one. The lift eases in within 32 units: at distance 8 the target is (Offset.Y +
        /// 40) × 0.75. X snaps onto the piece only inside its Radius and when the mouse is in use
        /// or the stick is nearly at rest; otherwise the lock is cleared so the landing chops
        /// nothing, though the lift still applies.
        /// </summary>
        private void FindTargetKnifePosY()
        {
            closestAngledChoppable = null;
            float currentChoppableDistance = float.MaxValue;
            foreach(var choppable in Board.AngledChoppables)
            {
                if(choppable.CanBeChopped)
                {
                    float choppableDistance = Math.Abs(targetKnifePos - choppable.Position.X);
                    if (closestAngledChoppable == null || currentChoppableDistance > choppableDistance)
                    {
                        currentChoppableDistance = choppableDistance;
                        closestAngledChoppable = choppable;
                    }
                }
            }
            if(closestAngledChoppable == null)
            {
                targetKnifePosY = 0;
            }
            else
            {
                float ease = 1 - MathHelper.Clamp(currentChoppableDistance / 32, 0, 1);
                targetKnifePosY = (closestAngledChoppable.Offset.Y + 40) * ease;
                if (!BaseGame.LastUsedController || GameStatePlayGame.keybindings.PrimaryThumbstick().Length() < 0.1f)
                {
                    if (currentChoppableDistance < closestAngledChoppable.Radius)
                    {
                        targetKnifePos = Board.Position.X + closestAngledChoppable.Offset.X;
                    }
                    else
                    {
                        closestAngledChoppable = null;
                    }
                }
                else
                {
                    closestAngledChoppable = null;
                }
            }
        }
        /// <summary>
        /// A controller moves the target relative to where it is: stick X × 8 per frame while
        /// swiping, × 4 otherwise. The mouse sets it directly. Either way the result is clamped to
        /// the knife's X range.
        /// </summary>
        float MouseTargetKnifePos()
        {
            float pos = 0;
            if (BaseGame.LastUsedController)
            {
                pos = targetKnifePos;
                if (Board.State == ChoppingBoard.States.Swiping)
                {
                    pos += GameStatePlayGame.keybindings.PrimaryThumbstick().X * 8;
                }
                else
                {
                    pos += GameStatePlayGame.keybindings.PrimaryThumbstick().X * 4;
                }
            }
            else
            {
                pos = MousePosition.X;
            }
            pos = MathHelper.Clamp(pos, MinimumKnifeX, MaximumKnifeX);
            return pos;
        }
        /// <summary>
        /// Lets each choppable adjust pos in turn, so later pieces see earlier shifts; the flag,
        /// set when swiping, is passed on to every piece.
        /// </summary>
        float ShuntAsideOfChoppables(float pos, bool disallowLandingOn)
        {
            foreach (var choppable in Board.Choppables)
            {
                choppable.ShuntAside(ref pos, disallowLandingOn);
            }
            return pos;
        }

        /// <summary>
        /// Draws only the knife sprite, placed by the last Update.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
            sprite.Draw();
        }
    }
}
