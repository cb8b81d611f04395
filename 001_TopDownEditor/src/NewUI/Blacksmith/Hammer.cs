/*
 * Runs an anvil-hammering minigame. A hammer sprite sweeps left and right over a metal bar while
 * targets drift along it, and each button press spends one of a limited number of hits. When the
 * hammer lands, TestHit picks the nearest visible target, grades the horizontal overlap and
 * adjusts the blacksmith's durability. Update drives the hammer's state machine and spawns
 * targets. It also counts 120 frames after the last hit, or after a breaking miss, before showing
 * the result or failure box.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Blacksmith
{
    class Hammer : UIElementBase
    {
        private const string SPRITEGROUP = "UI_Blacksmith";
        /// <summary>
        /// The Idle pose lerps between DOWN and DEFAULT, and the strike lerps between DOWN and
        /// RAISE, so the hammer lifts four pixels higher as a swing starts.
        /// </summary>
        private const int HAMMER_DEFAULT_Y = -44;
        private const int HAMMER_RAISE_Y = -48;
        private const int HAMMER_DOWN_Y = -16;

        class Target : UIElementBase
        {
            /// <summary>
            /// Indexed by size; the chosen frame's width becomes the target's width, which TestHit
            /// and SpawnTarget use for overlap tests.
            /// </summary>
            string[] sizeNames = { "hammer_target_a_0", "hammer_target_b_0", "hammer_target_c_0", "hammer_target_d_0", "hammer_target_e_0", "hammer_target_f_0" };

            /// <summary>
            /// Parallel to sizeNames, so the same size index selects the hit animation that Hit
            /// plays.
            /// </summary>
            string[] sizeAnimNames = { "hammer_target_a", "hammer_target_b", "hammer_target_c", "hammer_target_d", "hammer_target_e", "hammer_target_f" };

            int size;
            int frames;

            /// <summary>
            /// speed is the cap on actualSpeed, which ramps toward plus or minus speed by 0.05 per
            /// frame; for example, a cap of 0.66 tops out near 0.70 because the check runs before
            /// the add.
            /// </summary>
            float speed;
            float actualSpeed;
            /// <summary>
            /// offsetX accumulates fractional movement that the integer Offset.X cannot hold.
            /// </summary>
            float offsetX;
            bool direction;

            bool canChangeDirectionRandomly;
            bool canDisappear;
            bool contrast;

            float alpha;

            UISprite sprite;
            ItemLookup ore;

            /// <summary>
            /// Nearly invisible targets count as gone, and TestHit skips them when choosing what
            /// was struck.
            /// </summary>
            public bool Disappeared => alpha < 0.05f;

            public Target( UIElementBase parent, int size, int position, ItemLookup ore ) : base( parent, new Rectangle( 0, -6, 10, 16 ) )
            {
                AnimateIn( AnimationTypes.XFade, 2, 1.0f, 0 );

                this.ore = ore;
                alpha = 1.0f;

                contrast = false;
                // Ores not listed here, as well as Copper_Ore and Poison_Tongue, leave speed at 0,
                // so their targets never move; only Abysstone turns randomly and only Hyalite
                // fades.
                switch ( ore )
                {
                    case ItemLookup.Luminium_Ore:
                        speed = 0.33f;
                        break;
                    case ItemLookup.Abysstone_Ore:
                        contrast = true;
                        speed = 0.66f;
                        canChangeDirectionRandomly = true; ;
                        break;
                    case ItemLookup.Hyalite_Ore:
                        speed = 0.66f;
                        canDisappear = true;
                        break;
                    case ItemLookup.Shadderwryth_Ore:
                        contrast = true;
                        speed = 1.0f;
                        break;
                    case ItemLookup.Copper_Ore:
                        contrast = true;
                        break;
                    case ItemLookup.Poison_Tongue:
                        break;
                }

                // The sprite must exist before NewPosition runs, since NewPosition reads its frame
                // size.
                sprite = new UISprite( this, SPRITEGROUP, contrast ? sizeNames[size] + "_contrast" : sizeNames[size], new Point( position, 0 ) ).Align( Aligns.Middle ) as UISprite;
                NewPosition( size, position );
                // Starting direction is a coin flip.
                direction = BaseGame.randgenerator.Next( 0, 2 ) == 0;
            }

            /// <summary>
            /// SpawnTarget calls this repeatedly to re-roll size and position on one Target before
            /// keeping it.
            /// </summary>
            public void NewPosition( int size, int position )
            {
                this.size = size;
                sprite.SetSprite( SPRITEGROUP, contrast ? sizeNames[size] + "_contrast" : sizeNames[size] );

                Offset.Width = sprite.Sprite.SpriteFrame.Frame.Size.X;
                Offset.Height = sprite.Offset.Height;
                Offset.X = position;
                UpdatePosition();

                // Resyncs the float accumulator to the new integer X so that Update continues
                // moving from the new spot.
                offsetX = Offset.X;
            }

            /// <summary>
            /// Movement, bouncing and fading run only while no hit animation is set; once Hit
            /// starts one, the target freezes and destroys itself when the animation finishes.
            /// </summary>
            protected override void Update()
            {
                frames++;

                if ( sprite.Sprite.Animation == null )
                {
                    if ( direction && actualSpeed < speed )
                    {
                        actualSpeed += 0.05f;
                    }
                    if ( !direction && actualSpeed > -speed )
                    {
                        actualSpeed -= 0.05f;
                    }
                    offsetX += actualSpeed;
                    Offset.X = (int)offsetX;

                    // Crossing 20 or 180 only flips the acceleration direction, so the target
                    // decelerates past the bound before reversing.
                    if ( offsetX < 20 )
                    {
                        direction = true;
                    }
                    if ( offsetX > 180 )
                    {
                        direction = false;
                    }

                    // On every 15th root frame there is a one-in-six chance to steer toward the
                    // bar's middle at 90.
                    if ( canChangeDirectionRandomly && Root.Frames % 15 == 0 && BaseGame.randgenerator.Next( 6 ) == 0 )
                    {
                        if ( offsetX < 90 )
                        {
                            direction = true;
                        }
                        else
                        {
                            direction = false;
                        }
                    }

                    // Over each 240-frame cycle, the target fades by 0.03 per frame during frames
                    // 161 to 239, reaching zero after about 34 frames, then fades back in during
                    // the rest of the cycle.
                    if ( canDisappear )
                    {
                        if ( frames % 240 > 160 )
                        {
                            alpha = Math.Max( 0, alpha - 0.03f );
                        }
                        else
                        {
                            alpha = Math.Min( 1.0f, alpha + 0.03f );
                        }
                    }

                    sprite.SetColor( Color.White * alpha );
                }
                else
                {
                    // A struck target is drawn fully opaque even if it was fading.
                    sprite.SetColor( Color.White );
                }

                // After Destroy, ReadyToDestroy lets the hammer's RemoveExtraTargets drop it from
                // the list.
                if ( sprite.Sprite.Animation?.Finished ?? false )
                {
                    Destroy();
                }
            }

            /// <summary>
            /// Perfect passes 4 as the last argument, Good passes 5, and Ok or Miss passes 7.
            /// </summary>
            public void Hit( Hits hit )
            {
                sprite.Sprite.SetAnimation( SPRITEGROUP, sizeAnimNames[size], false, false, hit == Hits.Perfect ? 4 : ( hit == Hits.Good ? 5 : 7 ) );
            }
        }

        enum HammerState { Idle, Prep, Hit, Return, Break }
        enum Hits { Miss, Ok, Good, Perfect }

        HammerState hammerState = HammerState.Idle;
        /// <summary>
        /// Kept across frames so the Hit state knows how long to pause after grading.
        /// </summary>
        Hits lastHit;

        UISprite bar, hammer, barHot;
        UISprite anvil;

        /// <summary>
        /// 1 means the hammer is fully raised and 0 means it has struck; the value drives both the
        /// animation frame and the Y offset.
        /// </summary>
        float hammerValue;
        /// <summary>
        /// In Hit, this is first a one-frame delay before the swing, then a count of frames since
        /// landing.
        /// </summary>
        int hammerPause;
        /// <summary>
        /// Net durability change from this session, shown on the completion screen.
        /// </summary>
        int addedDurability;

        /// <summary>
        /// Set from the player's strength, so strength is the number of presses allowed.
        /// </summary>
        int hitsLeft;
        List<Hits> hits;
        /// <summary>
        /// Counts frames toward the end screen: at 60, leftover targets are dismissed, and at 120,
        /// the result or failure box appears.
        /// </summary>
        int waitToEnd;

        float speedMultiplier;
        float hammerSpeed;
        float hammerPos;
        /// <summary>
        /// Like the targets, the hammer reverses by accelerating the other way rather than by
        /// flipping speed.
        /// </summary>
        bool hammerDirection = false;

        Blacksmith blacksmith;
        UILabel hitsRemaining;
        List<Target> targets;



        /// <summary>
        /// The hammer and barHot are children of the bar, which sits on the anvil, so the hammer's
        /// X offset is measured from the bar's center.
        /// </summary>
        public Hammer( UIElementBase parent, Blacksmith blacksmith ) : base( parent )
        {
            this.blacksmith = blacksmith;

            anvil = new UISprite( this, SPRITEGROUP, "anvil", new Point( 0, 32 ) ).Align( Aligns.Middle ) as UISprite;

            bar = new UISprite( anvil, SPRITEGROUP, "bar_horizontal", new Point( 0, -20 ) ).Align( Aligns.Middle ) as UISprite;
            bar.Sprite.PaletteSwap = new PaletteSwapInstance( "BlacksmithMetal" );
            bar.Sprite.PaletteSwap.Set( 0, blacksmith.Palette );

            barHot = new UISprite( bar, SPRITEGROUP, "bar_horizontal_hot", new Point( 0, 0 ) ).Align( Aligns.Middle ) as UISprite;
            barHot.Sprite.PaletteSwap = new PaletteSwapInstance( "BlacksmithMetal" );
            barHot.Sprite.PaletteSwap.Set( 2, blacksmith.Palette );
            // The hot overlay's opacity comes from the blacksmith's heat.
            barHot.SetColor( Color.White * blacksmith.HeatAlpha );

            hammer = new UISprite( bar, SPRITEGROUP, "hammer_hit_0", new Point( 0 ) ).Align( Aligns.Middle ) as UISprite;
            hammer.SetAnimation( SPRITEGROUP, "hammer_hit", false );

            // Lower flexibility means a faster hammer: Flexibility 70 or higher gives 1.0, 40
            // gives 2.0, and 10 or lower clamps to 3.0.
            speedMultiplier = MathHelper.Clamp( ( 100 - blacksmith.Flexibility ) / 30.0f, 1.0f, 3.0f );

            targets = new List<Target>();

            hitsRemaining = new UILabel( anvil, "", new Point( -42, 32 ), UILabel.TextHAlignments.Center ).Align( Aligns.Middle ) as UILabel;

            hitsRemaining.DoNotQueue = true;
            hitsLeft = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerStrength();
            SetHitsLabel();

            hits = new List<Hits>();

            new UI_ControlHint( Root, UIRoot.Corners.TL, "UI_Help", UIManagerBase.Actions.Yes ).Activated += () =>
            {
                blacksmith.DisplayHelp();
            };
        }

        void SetHitsLabel()
        {
            hitsRemaining.SetText( TextManager.GetSub( "UI_Blacksmith_HitsLeft", StringCache.Get( hitsLeft ) ), false );
        }

        protected override void Update()
        {
            // A spawn attempt happens every 60 root frames, keeping at most three targets and
            // never more targets than hits remaining; for example, with two hits left, at most two
            // targets exist.
            if ( hitsLeft > 0 && Root.Frames % 60 == 0 && targets.Count < 3 && targets.Count < hitsLeft && hammerState != HammerState.Break )
            {
                SpawnTarget();
            }

            switch ( hammerState )
            {
                case HammerState.Idle:
                    // With hits left, speed grows by 0.1 times the multiplier each frame up to 2
                    // times the multiplier; with none left, it decays 10% per frame so the hammer
                    // glides to a stop.
                    if ( hitsLeft > 0 )
                    {
                        if ( hammerDirection )
                        {
                            hammerSpeed = Math.Min( 2.0f * speedMultiplier, hammerSpeed + 0.1f * speedMultiplier );
                        }
                        else
                        {
                            hammerSpeed = Math.Max( -2.0f * speedMultiplier, hammerSpeed - 0.1f * speedMultiplier );
                        }
                    }
                    else
                    {
                        hammerSpeed *= 0.9f;
                    }
                    hammerPos += hammerSpeed;

                    if ( hammerPos > 64 )
                    {
                        hammerDirection = false;
                    }
                    if ( hammerPos < -64 )
                    {
                        hammerDirection = true;
                    }

                    hammer.Offset.X = (int)hammerPos;

                    // After a strike, the hammer rises over 10 frames, and a press is accepted
                    // once it is at least half raised, after 5 frames.
                    hammerValue = Math.Min( 1, hammerValue + 0.1f );
                    // Primes a one-frame hold at the top before the Hit state starts its
                    // downswing.
                    hammerPause = 1;

                    hammer.Sprite.Animation.SetFrameLerp( 1.0f - hammerValue, hammer.Sprite, false );
                    hammer.Offset.Y = (int)MathHelper.Lerp( HAMMER_DOWN_Y, HAMMER_DEFAULT_Y, hammerValue );
                    hammer.Sprite.Animation.SetFrameLerp( 0.0f, hammer.Sprite, false );

                    // Input is taken only while this root is current or an overlay, and only while
                    // hits remain.
                    if ( Root.IsCurrentRootOrOverlay && hitsLeft > 0 && hammerValue >= 0.5f && blacksmith.JustPressed( Root ) )
                    {
                        hitsLeft--;
                        SetHitsLabel();
                        hammerState = HammerState.Hit;
                        // The swing starts from fully raised, and halving the sideways speed slows
                        // the sweep during the strike.
                        hammerValue = 1;
                        hammerSpeed /= 2f;
                    }

                    break;

                case HammerState.Hit:
                    // After the held frame, hammerValue drops 0.2 per frame, so the downswing
                    // takes 5 frames.
                    if ( hammerValue > 0 )
                    {
                        if ( hammerPause > 0 )
                        {
                            hammerPause--;
                        }
                        else
                        {
                            hammerValue = Math.Max( 0, hammerValue - 0.2f );
                        }
                        hammer.Sprite.Animation.SetFrameLerp( 1.0f - hammerValue, hammer.Sprite, false );
                        hammer.Offset.Y = (int)MathHelper.Lerp( HAMMER_DOWN_Y, HAMMER_RAISE_Y, hammerValue );
                    }

                    if ( hammerValue <= 0 )
                    {
                        // hammerPause is 0 only on the landing frame, so grading, and any life
                        // loss, happens exactly once per strike.
                        if ( hammerPause == 0 )
                        {
                            lastHit = TestHit();
                            hits.Add( lastHit );
                            // A miss moves to Break only when SubtractLife returns true; otherwise
                            // the miss just takes the longest recovery.
                            if ( hammerPause == 0 && lastHit == Hits.Miss && blacksmith.SubtractLife() )
                            {
                                hammerState = HammerState.Break;
                            }
                        }
                        hammerPause++;

                        // Recovery after grading lasts until hammerPause reaches 8 for Perfect or
                        // Good, 12 for Ok and 16 for Miss, then the hammer returns to Idle.
                        if ( lastHit == Hits.Perfect || lastHit == Hits.Good )
                        {
                            if ( hammerPause == 8 )
                            {
                                hammerState = HammerState.Idle;
                            }
                        }

                        if ( lastHit == Hits.Ok && hammerPause == 12 )
                        {
                            hammerState = HammerState.Idle;
                        }

                        if ( lastHit == Hits.Miss && hammerPause == 16 )
                        {
                            hammerState = HammerState.Idle;
                        }
                    }

                    break;

                case HammerState.Break:
                    // Break stops new spawns and counts toward the failure box; at 60 frames,
                    // remaining targets are dismissed through RemoveExtraTargets.
                    RemoveExtraTargets();

                    waitToEnd++;
                    if ( waitToEnd == 120 )
                    {
                        PopUpBoxPrefab box = PopUpBoxPrefab.FailBox( "UI_Blacksmith_Broken", "UI_Blacksmith_BrokenReason", StringCache.GetItemTag( blacksmith.Ore.UniqueID, blacksmith.Ore.StarRating ) );
                        // The minigame closes and the blacksmith goes back to selection only after
                        // the player dismisses the failure box.
                        box.Root.AfterClose += () =>
                        {
                            Manager.RequestCloseRoot();
                            blacksmith.SetState( Blacksmith.States.Selection );
                        };
                    }

                    break;
            }

            if ( hammerState != HammerState.Break )
            {
                // Counting starts only once every hit has been spent, including during the last
                // strike's recovery.
                if ( hitsLeft == 0 )
                {
                    waitToEnd++;
                }
                RemoveExtraTargets();
                if ( waitToEnd == 120 )
                {
                    // Reports Great only if no Miss was recorded. The durability text reads Max at
                    // 100 durability, or otherwise a signed total such as +15, -10 or +0.
                    new MinigameProgress( MinigameProgress.Purposes.Blacksmith, Root, hits.Contains( Hits.Miss ) ? MinigameProgress.Types.Normal : MinigameProgress.Types.Great, MinigameProgress.States.StageClear, "UI_Blacksmith_AnvilComplete", blacksmith.Durability == 100 ? TextManager.Get( "UI_Blacksmith_Max" ) : ( addedDurability >= 0 ? $"+{addedDurability}" : $"{addedDurability}" ), null, blacksmith );
                }
            }
        }

        /// <summary>
        /// Runs every frame. Iterating backward keeps RemoveAt from skipping entries, and targets
        /// stay listed until their hit animation has finished.
        /// </summary>
        void RemoveExtraTargets()
        {
            for ( int i = targets.Count - 1; i >= 0; i-- )
            {
                if ( waitToEnd == 60 )
                {
                    targets[i].Hit( Hits.Miss );
                }

                if ( targets[i].ReadyToDestroy )
                {
                    targets.RemoveAt( i );
                }
            }
        }

        Hits TestHit()
        {
            // One-pixel-tall rectangles make Intersect compare only horizontal spans.
            Rectangle HammerPos = new Rectangle( hammer.Position.X, 0, hammer.Position.Width, 1 );

            Target valid = null;
            foreach ( Target target in targets )
            {
                // Keeps the visible target whose center is nearest the hammer's center; on equal
                // distance, the earlier target in the list wins.
                if ( valid != null && Math.Abs( target.Position.Center.X - hammer.Position.Center.X ) >= Math.Abs( valid.Position.Center.X - hammer.Position.Center.X ) )
                {
                    continue;
                }
                if ( target.Disappeared )
                {
                    continue;
                }

                valid = target;
            }

            // A floating label above the hammer shows the grade and drifts upward as it leaves.
            UILabel addedLabel = new UILabel( bar, "", new Point( hammer.Offset.X, -40 ), UILabel.TextHAlignments.Center ).Align( Aligns.TopMiddle ) as UILabel;
            addedLabel.AnimateOut( AnimationTypes.MotionY, 1, -2 );

            // Sixteen sparks burst at the hammer's spot on every strike, whatever the grade.
            for ( int i = 0; i < 16; i++ )
            {
                new Spark( anvil, hammer.Position.Location - anvil.Position.Location + new Point( 0, 32 ), Spark.Modes.Random );
            }

            if ( valid != null )
            {
                Rectangle TargetPos = new Rectangle( valid.Position.X, 0, valid.Position.Width, 1 );
                Rectangle HitPos = Rectangle.Intersect( HammerPos, TargetPos );

                if ( HitPos.Width > 0 )
                {
                    // Overlap is graded against the narrower of target and hammer. For example,
                    // with a 10-pixel target: an overlap of 10 is Perfect, 5 to 9 is Good, and 1
                    // to 4 is Ok.
                    int targetWidth = Math.Min( valid.Offset.Width, hammer.Offset.Width );

                    if ( HitPos.Width == targetWidth )
                    {
                        valid.Hit( Hits.Perfect );
                        anvil?.Shake( 0.6f, 0 );
                        bar.Shake( 0.1f, ShakeModes.X );

                        addedLabel.SetText( TextManager.Get( "UI_Blacksmith_Perfect" ), false );
                        addedLabel.OverrideInnerColor = Slider.GREEN;
                        // Perfect adds 10 durability, Good adds 5 and Ok adds 2; both the session
                        // tally and the blacksmith's durability change.
                        addedDurability += 10;
                        blacksmith.Durability += 10;
                        SoundManager.Play( "MinigameAnvil", 1, 0.2f );

                        return Hits.Perfect;
                    }
                    else if ( HitPos.Width >= targetWidth / 2 )
                    {
                        valid.Hit( Hits.Good );
                        anvil?.Shake( 0.7f, 0 );
                        bar.Shake( 0.1f, ShakeModes.X );

                        addedLabel.SetText( TextManager.Get( "UI_Blacksmith_Good" ), false );
                        addedLabel.OverrideInnerColor = Slider.YELLOW;
                        addedDurability += 5;
                        blacksmith.Durability += 5;
                        SoundManager.Play( "MinigameAnvil", 1, 0.1f );

                        return Hits.Good;
                    }
                    else
                    {
                        valid.Hit( Hits.Ok );
                        anvil?.Shake( 0.8f, 0 );
                        bar.Shake( 0.3f, ShakeModes.X );

                        addedLabel.SetText( TextManager.Get( "UI_Blacksmith_OK" ), false );
                        addedLabel.OverrideInnerColor = Slider.ORANGE;
                        addedDurability += 2;
                        blacksmith.Durability += 2;
                        SoundManager.Play( "MinigameAnvil" );

                        return Hits.Ok;
                    }
                }
            }

            // Reached with no visible target or with no overlap; costs 10 durability.
            anvil?.Shake( 1f, 0 );

            addedLabel.SetText( TextManager.Get( "UI_Blacksmith_Miss" ), false );
            addedLabel.OverrideInnerColor = Slider.RED;
            addedDurability -= 10;
            blacksmith.Durability -= 10;
            SoundManager.Play( "MinigameAnvilMiss" );
            // Shakes are stronger when Misses equals 3, and the bar sprites switch to their
            // _broken variants when it equals 2.
            hammer.Shake( blacksmith.Misses == 3 ? 1 : 0.5f, ShakeModes.X );
            bar.Shake( blacksmith.Misses == 3 ? 1 : 0.5f, ShakeModes.X );
            if ( blacksmith.Misses == 2 )
            {
                bar.SetSprite( SPRITEGROUP, bar.Sprite.SpriteFrame.Name + "_broken" );
                barHot.SetSprite( SPRITEGROUP, barHot.Sprite.SpriteFrame.Name + "_broken" );
            }

            return Hits.Miss;
        }

        /// <summary>
        /// Makes up to 100 random placements: size from 0 to StarRating and X from 20 to 159. Each
        /// placement must keep at least 25 pixels from every existing target; if none fits, the new
        /// target is discarded and nothing spawns this time.
        /// </summary>
        void SpawnTarget()
        {
            Target valid = new Target( bar, 1, 0, (ItemLookup)blacksmith.Ore.UniqueID );
            // Keeps the hammer drawn above the newly added target.
            bar.BringChildToTop( hammer );

            for ( int i = 0; i < 100; i++ )
            {
                int size = BaseGame.randgenerator.Next( 1 + blacksmith.Ore.StarRating );
                int position = 20 + BaseGame.randgenerator.Next( 140 );
                valid.NewPosition( size, position );
                // Rectangle is a struct, so inflating this copy leaves the target's own Offset
                // unchanged.
                Rectangle checkPos = valid.Offset;
                checkPos.Inflate( 25, 0 );

                bool isValid = true;
                foreach ( Target target in targets )
                {
                    if ( target.Offset.Intersects( checkPos ) )
                    {
                        isValid = false;
                    }
                }

                if ( isValid )
                {
                    targets.Add( valid );
                    return;
                }
            }
            valid.Destroy();
        }
    }
}
