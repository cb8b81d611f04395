/*
 * Runs a balloon-popping prize minigame. Fifteen balloons each hide one of fifteen tiered loot
 * prizes: the player pays brass, pops balloons to strike prizes off the list, and after every
 * third pop is offered a deal item. If the player turns down every offer, they win the prize in
 * the last balloon. Update moves a SquealState machine from intro dialogue through choice,
 * tutorial, popping, offers and replay, and Draw renders the matching panel. Draw also records
 * whether the mouse is over the accept or exit indicators, and Update reads those flags on the
 * next frame. InitForUse registers directional bindings under ID 5, and Cleanup removes them.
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
    class UI_SquealOrNoSqueal : UI_ScreenBase
    {
        /// <summary>
        /// Round order: INTRO dialogue, GAME_CHOICE prompt, DECLINE farewell, TUTORIAL on the first
        /// round only, POP board, OFFER after every third pop, LAST_POP for the final balloon,
        /// AWAITING_END while the win is handed out, then REPLAY.
        /// </summary>
        enum SquealState { INTRO, GAME_CHOICE, DECLINE, TUTORIAL, POP, OFFER, LAST_POP, AWAITING_END, REPLAY };
        SquealState squealState = SquealState.INTRO;
        /// <summary>
        /// Index into balloons of the highlighted balloon, in the range 0..14 once a round starts.
        /// Entering POP from GAME_CHOICE or TUTORIAL sets it to 0, but ResetState leaves it alone,
        /// so a replay keeps the previous highlight.
        /// </summary>
        int balloonOver = -1;
        /// <summary>
        /// Written by Draw from the indicator hit tests and read by Update, so a click acts on the
        /// buttons as they were drawn on the previous frame.
        /// </summary>
        bool mouseOverAccept;
        bool mouseOverExit;
        /// <summary>
        /// Looked up by NPC ID in InitForUse and may be null, so every use checks for null first.
        /// </summary>
        ScriptSimBase gnome;
        /// <summary>
        /// Pops made during POP. Multiples of 3 trigger an offer, and 14 switches to LAST_POP.
        /// </summary>
        int popped;
        /// <summary>
        /// Balloon whose pop is still counting down. Input waits until its countdown reaches
        /// moveOnFromCountdown.
        /// </summary>
        PigBalloon popping;
        /// <summary>
        /// Line index into the intro text group. It advances on each accept in INTRO.
        /// </summary>
        int introLine;
        /// <summary>
        /// Vertical camera offset, eased between 0 and -300 in steps of 4.
        /// </summary>
        int inGameOffset;
        bool playedIntro;
        /// <summary>
        /// Item ID chosen by GetDealItem when an offer opens. Draw displays it in OFFER and
        /// accepting grants it; it stays -1 until the first offer.
        /// </summary>
        int dealitem = -1;
        List<PigBalloon> balloons = new List<PigBalloon>();
        /// <summary>
        /// One entry per prize. Item1 is the item ID and Item2 is the tier from 1 to 5. Each
        /// balloon's prize field is an index into this list, not an item ID.
        /// </summary>
        List<Tuple<int, int>> prizeList = new List<Tuple<int, int>>();
        /// <summary>
        /// Countdown threshold that releases input after a pop. POP, OFFER and Draw compare it with
        /// &lt;=, while AWAITING_END uses &lt;.
        /// </summary>
        int moveOnFromCountdown = 18;
        /// <summary>
        /// Number of intro lines shown before the choice on a first visit. Returning players skip
        /// to this index.
        /// </summary>
        int MAXINTRO_LINE = 3;
        string offerText = "";
        public UI_SquealOrNoSqueal(PlayerEntity parent) : 
            base(parent)
        {
            // Builds a board at construction so the lists are filled before the first InitForUse.
            ResetState();
        }

        public override bool InitForUse()
        {
            // Clearing the flag lets Update restart the intro music on every new visit.
            this.playedIntro = false;
            ResetState();
            // Puts the player at a fixed spot facing up and clears any action in progress before
            // the screen takes over.
            GameStatePlayGame.player.MovementComp.SetPosition(1550, 1360);
            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, -1);
            GameStatePlayGame.player.ActionComponent.Cleanup();
            MonoProtoFramework.BaseGame.camera.SetNewMidPoint(1627, 1260 + inGameOffset);
            // The direct AddKeyAction bindings use ID 5 because Cleanup removes everything
            // registered under that ID. Keyboard mappings, D-pad and stick all reach the same four
            // handlers, which ignore input outside POP and LAST_POP.
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, Buttons.DPadDown, KeyBindingType.JUST_DOWN, 0.2), new Action(PressDown));
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, Buttons.DPadUp, KeyBindingType.JUST_DOWN, 0.2), new Action(PressUp));
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, Buttons.DPadLeft, KeyBindingType.JUST_DOWN, 0.2), new Action(PressLeft));
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, Buttons.DPadRight, KeyBindingType.JUST_DOWN, 0.2), new Action(PressRight));
            GameStatePlayGame.keybindings.SetInputManagerAction(5, MappingLookup.UI_DOWN, KeyBindingType.JUST_DOWN, new Action(PressDown), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(5, MappingLookup.UI_UP, KeyBindingType.JUST_DOWN, new Action(PressUp), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(5, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, new Action(PressLeft), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(5, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, new Action(PressRight), 0.2);
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, StickDirection.DOWN, KeyBindingType.JUST_DOWN, 0.2), new Action(PressDown));
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, StickDirection.UP, KeyBindingType.JUST_DOWN, 0.2), new Action(PressUp));
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, StickDirection.LEFT, KeyBindingType.JUST_DOWN, 0.2), new Action(PressLeft));
            MonoProtoFramework.BaseGame.inputManager.AddKeyAction(new KeyBinding(5, StickDirection.RIGHT, KeyBindingType.JUST_DOWN, 0.2), new Action(PressRight));
            gnome = SimManager.TryGettingNPC(82); 
            if (gnome != null)
            {
                // The override animation is set here and again in REPLAY when the intro music
                // restarts.
                gnome.AnimComp.SetNewOverrideAnimState(AnimationState.LEFT_EXCITED);
            }
            return base.InitForUse();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Drops every action registered under ID 5 in InitForUse, so the directional handlers
            // stop firing once the screen closes.
            MonoProtoFramework.BaseGame.inputManager.RemoveAllKeyActionsForID(5);
        }

        /// <summary>
        /// Builds a fresh board, rolls new prizes and shuffles them, returns to INTRO and zeroes
        /// the pop count and camera offset. Callers that skip the intro, such as REPLAY, overwrite
        /// squealState afterwards.
        /// </summary>
        void ResetState()
        {
            balloons.Clear();
            prizeList.Clear();
            squealState = SquealState.INTRO;
            popping = null;
            introLine = 0;
            inGameOffset = 0;
            List<int> candididates = new List<int> ();
            for (int i =0; i < 15; i++)
            {
                // Lays balloons on a 5x3 grid of 128px cells spaced 130px apart. For example, i=7
                // gives column 2 and row 1, so x=310+260=570 and y=30+130=160.
                balloons.Add(new PigBalloon(new Rectangle(310 + (i % 5) * 130,30 + (int)(i / 5) * 130,128,128)));
                candididates.Add(i);
            }
            // Must yield exactly as many entries as there are balloons. The shuffle below hands
            // out indices 0..14, and every index must exist in prizeList.
            GeneratePrizeList();
            for (int i = 0; i < 15; i++)
            {
                // Draws without replacement from the remaining indices, so the 15 balloons receive
                // a permutation of 0..14 and each prize sits in exactly one balloon.
                int rand = BaseGame.randgenerator.Next(candididates.Count);
                balloons[i].prize = candididates[rand];
                candididates.RemoveAt(rand);
            }
            popped = 0;
        }

        /// <summary>
        /// Appends prizes in tier order: 2 of tier 1 from table 26, 6 of tier 2 from table 31, 4 of
        /// tier 3 from table 32, 2 of tier 4 from table 33 and 1 of tier 5 from table 34, for 15 in
        /// total. DrawMinigame lists them in this same order.
        /// </summary>
        void GeneratePrizeList()
        {
            for(int i =0; i < 2; i++)
            {
                prizeList.Add(new Tuple<int, int>(LootManager.LootTables[26].GetRandomLoot(), 1));
            }
            for (int i = 0; i < 6; i++)
            {
                prizeList.Add(new Tuple<int, int>(LootManager.LootTables[31].GetRandomLoot(), 2));
            }
            for (int i = 0; i < 4; i++)
            {
                prizeList.Add(new Tuple<int, int>(LootManager.LootTables[32].GetRandomLoot(), 3));
            }
            for (int i = 0; i < 2; i++)
            {
                prizeList.Add(new Tuple<int, int>(LootManager.LootTables[33].GetRandomLoot(), 4));
            }
            for (int i = 0; i < 1; i++)
            {
                prizeList.Add(new Tuple<int, int>(LootManager.LootTables[34].GetRandomLoot(), 5));
            }
        }

        /// <summary>
        /// Offers an item one tier below the best prize still hidden. It finds the highest tier
        /// among unpopped balloons and subtracts 1. For example, if a tier-5 balloon remains,
        /// highCount becomes 4 and the item comes from table 33. If the best remaining is tier 3,
        /// highCount is 2 and table 31 is used.
        /// </summary>
        int GetDealItem()
        {
            int highCount = 1;
            for (int i = 0; i < balloons.Count; i++)
            {
                if (!balloons[i].popped && prizeList[balloons[i].prize].Item2-1 > highCount)
                {
                    highCount = prizeList[balloons[i].prize].Item2-1;
                }
            }
            // A best remaining tier of 1 or 2 leaves highCount at 1, and no case matches.
            switch (highCount)
            {
                case 2:
                    return LootManager.LootTables[31].GetRandomLoot();
                case 3:
                    return LootManager.LootTables[32].GetRandomLoot();
                case 4:
                    return LootManager.LootTables[33].GetRandomLoot();
            }
            // Fallback picks any entry of prizeList at random, including prizes already popped.
            return prizeList[BaseGame.randgenerator.Next(prizeList.Count)].Item1;
        }
        /// <summary>
        /// Moves the highlight right, wrapping from 14 back to 0.
        /// </summary>
        void PressRight()
        {
            if(squealState == SquealState.LAST_POP || squealState == SquealState.POP)
            {
                balloonOver++;
                if (balloonOver > balloons.Count-1)
                {
                    balloonOver = 0;
                }
            }
        }
        /// <summary>
        /// Moves the highlight left, wrapping from 0 to 14.
        /// </summary>
        void PressLeft()
        {
            if (squealState == SquealState.LAST_POP || squealState == SquealState.POP)
            {
                balloonOver--;
                if (balloonOver < 0)
                {
                    balloonOver = balloons.Count - 1;
                }
            }
        }
        /// <summary>
        /// Moves up one row of 5 and wraps to the same column on the bottom row. For example, 2
        /// becomes -3, and adding 15 gives 12.
        /// </summary>
        void PressUp()
        {
            if (squealState == SquealState.LAST_POP || squealState == SquealState.POP)
            {
                balloonOver -= 5;
                if (balloonOver < 0)
                {
                    balloonOver += balloons.Count;
                }
            }
        }
        /// <summary>
        /// Moves down one row and wraps to the top row. For example, 12 becomes 17, and subtracting
        /// 15 gives 2.
        /// </summary>
        void PressDown()
        {
            if (squealState == SquealState.LAST_POP || squealState == SquealState.POP)
            {
                balloonOver += 5;
                if (balloonOver > balloons.Count - 1)
                {
                    balloonOver -= balloons.Count;
                }
            }
        }

        /// <summary>
        /// Draw computes every position from the current window size each frame, so there is no
        /// cached layout to rebuild here.
        /// </summary>
        internal override void ResolutionChange()
        {
        }

        internal override void Update()
        {
            // In freecam the camera is left alone. Otherwise it is pinned to the stage with the
            // current offset.
            if (!GameStatePlayGame.player.Freecam)
            {
                MonoProtoFramework.BaseGame.camera.SetNewMidPoint(1627, 1260 + inGameOffset);
            }


            // Slides the view up while the board is shown and back down otherwise. Starting at 0,
            // it takes 75 updates of 4 to reach -300.
            if (HasCameraOffset())
            {
                if (inGameOffset > -300)
                {
                    inGameOffset -= 4;
                }
            }
            else
            {
                if (inGameOffset < 0)
                {
                    inGameOffset += 4;
                }
            }
            // Starts the intro music once per InitForUse.
            if (!this.playedIntro)
            {
                GameStatePlayGame.SwitchInTempMusic("[EVENT] Squeel or No Squeel - Intro 3", true, false);
                this.playedIntro = true;
            }
        
            switch (squealState)
            {
                case SquealState.INTRO:
                    // The first visit needs three accepts to reach the choice, since introLine
                    // goes 0, 1, 2, 3. A returning player needs two, reaching 2, and the line is
                    // then forced to 3. A player without enough brass leaves on the first accept.
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        if (HasMoneyToPlay())
                        {
                            introLine++;
                            if (introLine >= (GameStatePlayGame.saveData.PlayerData.SquealTutorialDone ? 2 : MAXINTRO_LINE))
                            {
                                if (GameStatePlayGame.saveData.PlayerData.SquealTutorialDone)
                                {
                                    // Forces the index to the last intro line so GAME_CHOICE shows
                                    // the same text on every path.
                                    introLine = MAXINTRO_LINE;
                                }
                                squealState = SquealState.GAME_CHOICE;
                            }
                        }
                        else
                        {
                            HandleFinish();
                        }
                    }
                    break;
                case SquealState.GAME_CHOICE:
                    // Accept goes to the tutorial on the first visit and straight to a paid round
                    // afterwards.
                    if (BaseGame.WasKeyPressed(Keys.Y) || BaseGame.WasButtonPressed(Buttons.A) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        // The tutorial path enters POP through TUTORIAL, which deducts no brass.
                        // Draw's accept label also shows no price in this case.
                        if (!GameStatePlayGame.saveData.PlayerData.SquealTutorialDone)
                        {
                            squealState = SquealState.TUTORIAL;
                        }
                        else
                        {
                            GameStatePlayGame.player.ChangeBrass(-AmountToPlay());
                            GameStatePlayGame.SwitchInTempMusic("[EVENT] heartbeat(loop)", true, true, false);
                            squealState = SquealState.POP;
                        }
                        // Starts the highlight on the first balloon for keypad navigation.
                        balloonOver = 0;
                    }
                    // The exit check runs after the accept check within the same frame.
                    if (IsExitKeyPressed() || BaseGame.WasKeyPressed(Keys.N)|| (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        squealState = SquealState.DECLINE;
                    }
                    break;
                case SquealState.TUTORIAL:
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Buttons.A)|| (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        // Setting the flag makes later visits skip the tutorial and take the
                        // shorter intro.
                        GameStatePlayGame.saveData.PlayerData.SquealTutorialDone =true;
                        GameStatePlayGame.SwitchInTempMusic("[EVENT] heartbeat(loop)",true,true, false);
                        squealState = SquealState.POP;
                        balloonOver = 0;
                    }
                    break;
                case SquealState.DECLINE:
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Buttons.A) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        HandleFinish();
                    }
                    break;
                case SquealState.POP:
                    // Accepts no input while the last pop is still counting down above the
                    // threshold, so a new pop cannot overlap a running one.
                    if (popping == null || popping.countdown <= moveOnFromCountdown) {
                        // Mouse hover selects a balloon
                        for (int i =0; i < balloons.Count; i++)
                        {
                            if (BaseGame.mouseInput.MousePosition.Intersects(balloons[i].location))
                            {
                                this.balloonOver = i;
                            }
                        }

                        // A primary click anywhere counts here because it is not tied to
                        // mouseOverAccept. The hover loop above has already moved the selection to
                        // the balloon under the cursor.
                        if (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || GameStatePlayGame.IsPrimaryMouseButtonClicked())
                        {
                            // Presses on an already popped balloon do nothing and do not count.
                            if (!balloons[balloonOver].popped)
                            {
                                // Hands the balloon the sprite of its hidden prize so the pop can
                                // show what was removed.
                                balloons[balloonOver].Popped(LootManager.FullItemLookup[prizeList[balloons[balloonOver].prize].Item1].spriteIdx);
                                popped++;
                                popping = balloons[balloonOver];
                                // At 14 pops only one balloon remains. Because 14 is not a
                                // multiple of 3, this never competes with the offer check below.
                                if (popped == 14)
                                {
                                    squealState = SquealState.LAST_POP;
                                }
                                // Offers open at 3, 6, 9 and 12 pops. When the offer is refused
                                // the game returns to POP with the count unchanged.
                                if (popped % 3 == 0)
                                {
                                    squealState = SquealState.OFFER;
                                    if (popped == 12)
                                    {
                                        // The 12th pop gives the last offer, so the music changes
                                        // here.
                                        GameStatePlayGame.SwitchInTempMusic("[EVENT] Final Choice", true, true, false);
                                    }
                                    offerText = TextManager.GiveMeRandomTextFromGroup("GnomeEdOFFER",true);
                                    // The deal is computed now from the balloons still unpopped,
                                    // including the effect of the pop just made.
                                    dealitem = GetDealItem();
                                }
                            }
                        }
                    }
                    break;
                // Unlike POP, this state has no countdown gate. The only unpopped balloon is the
                // one the player wins.
                case SquealState.LAST_POP:
                    // Mouse hover selects a balloon
                    for (int i = 0; i < balloons.Count; i++)
                    {
                        if (BaseGame.mouseInput.MousePosition.Intersects(balloons[i].location))
                        {
                            this.balloonOver = i;
                        }
                    }
                    if (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        if (!balloons[balloonOver].popped)
                        {
                            balloons[balloonOver].Popped(LootManager.FullItemLookup[prizeList[balloons[balloonOver].prize].Item1].spriteIdx);
                            popping = balloons[balloonOver];
                            // balloonOver still points at this balloon, and AWAITING_END uses it
                            // to pick the prize.
                            squealState = SquealState.AWAITING_END;
                        }
                    }
                    break;
                case SquealState.AWAITING_END:
                    // Runs on every frame of this state until REPLAY.
                    GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
                    // Clearing popping makes the grant happen only once. The pickup is handed over
                    // when the countdown falls below the threshold.
                    if (popping != null && popping.countdown < moveOnFromCountdown)
                    {
                        popping = null;
                        GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(prizeList[balloons[balloonOver].prize].Item1), true, false);
                    }
                    // Waits until the pickup's read-and-dismiss mode is over before offering a
                    // replay.
                    if (popping == null && !GameStatePlayGame.player.IsPlayerMode(PlayerMode.AnyKeyDismissRead))
                    {
                        squealState = SquealState.REPLAY;
                    }
                    break;
                case SquealState.OFFER:
                    if (popping == null|| popping.countdown <= moveOnFromCountdown)
                    {
                        // Taking the deal ends the round at once with the deal item. Refusing
                        // returns to POP for more pops.
                        if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.Y) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                        {
                            GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(dealitem), true, false);
                            squealState = SquealState.REPLAY;
                        }
                        else if (BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.N) || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                        {
                            squealState = SquealState.POP;
                        }
                    }
                    break;
                case SquealState.REPLAY:
                    // The music check also runs when arriving from an accepted offer, which never
                    // passes through AWAITING_END.
                    if (GameStatePlayGame.tempMusic == null || GameStatePlayGame.tempMusic.FileName != "[EVENT] Squeel or No Squeel - Intro 3" )
                    {
                        GameStatePlayGame.SwitchInTempMusic("[EVENT] Squeel or No Squeel - Intro 3", true, false);
                        if (gnome != null)
                        {
                            gnome.AnimComp.SetNewOverrideAnimState(AnimationState.LEFT_EXCITED);
                        }
                    }
                    // REPLAY is only reached once the tutorial flag is set, so INTRO will show the
                    // no-money text, and its accept then leaves the screen.
                    if (!HasMoneyToPlay())
                    {
                        squealState = SquealState.INTRO;
                    }

                    if (!GameStatePlayGame.player.IsPlayerMode(PlayerMode.AnyKeyDismissRead))
                    {
                        // Returns the player to screen mode if receiving the pickup left them free
                        // to move.
                        if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                        {
                            GameStatePlayGame.player.SetPlayerMode(PlayerMode.InScreen);
                        }
                        if (BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.WasKeyPressed(Keys.Y)  || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                        {
                            // ResetState sets INTRO, and this path overrides it to POP below so a
                            // replay skips the intro and tutorial.
                            ResetState();
                            GameStatePlayGame.SwitchInTempMusic("[EVENT] heartbeat(loop)",true,true, false);
                            GameStatePlayGame.player.ChangeBrass(-AmountToPlay());
                            squealState = SquealState.POP;
                            
                        }
                        else if (IsExitKeyPressed() || BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.N)  || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                        {
                            HandleFinish();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// AWAITING_END is left out, so the camera eases back down while the final prize is handed
        /// out.
        /// </summary>
        bool HasCameraOffset()
        {
            return squealState == SquealState.POP || squealState == SquealState.TUTORIAL || squealState == SquealState.LAST_POP || squealState == SquealState.OFFER;
        }

        /// <summary>
        /// Flags the screen as finished. When the overview has a hovered map, it also loads a map:
        /// the first level link of that map if one exists, otherwise a fixed fallback map with a
        /// red banner. With no hovered map only Finished is set.
        /// </summary>
        void HandleFinish()
        {
            this.Finished = true;
            if (GameStatePlayGame.Overview.mouseoverMap != null)
            {
                if (GameStatePlayGame.Overview.mouseoverMap.LevelLinks.Count >= 1)
                {
                    GameStatePlayGame.lastexitUsed = GameStatePlayGame.Overview.mouseoverMap.LevelLinks[0];
                    GameStatePlayGame.PrepareToLoadMap(GameStatePlayGame.Overview.MapLookup[GameStatePlayGame.Overview.mouseoverMap.LevelLinks[0].DestinationID].LevelName, GameStatePlayGame.Overview.mouseoverMap.LevelLinks[0].DestinationMarker, Point.Zero, true, true);
                }
                else
                {
                    BaseGame.AddBanner("No level link found", Color.Red);
                    GameStatePlayGame.PrepareToLoadMap("Willowdown Farm", "", new Point(5155, 2182), false, false);
                }
            }
        }

        /// <summary>
        /// Finds the single balloon holding prize index idx. Returns true once that balloon is
        /// popped and its countdown is 0, and false if no balloon holds the index.
        /// </summary>
        bool HasRemovedPrize(int idx)
        {
            for (int i = 0; i < balloons.Count; i++)
            {
                if (balloons[i].prize == idx)
                {
                    return balloons[i].popped && balloons[i].countdown ==0;
                }
            }
            return false;
        }
        /// <summary>
        /// True when the balloon holding idx has a countdown of 0, whether popped or not. False if
        /// no balloon matches.
        /// </summary>
        bool IsItemAvailable(int idx)
        {
            for (int i = 0; i < balloons.Count; i++)
            {
                if (balloons[i].prize == idx)
                {
                    return balloons[i].countdown == 0;
                }
            }
            return false;
        }

        /// <summary>
        /// The prices here must match AmountToPlay.
        /// </summary>
        internal string GetBrassAcceptString()
        {
            if (GameStatePlayGame.player.IsShrunk)
            {
                return "Accept (5 brass)";
            }
            return "Accept (10 brass)";
        }
        internal override void Draw(BaseGame game)
        {
            // Button row anchors: 70px above the bottom edge, and 250px left of the centre.
            int pos1down = BaseGame.GameWindowHeight - 70;
            int pos1 = BaseGame.GameWindowWidth / 2 - 250;
            switch (squealState)
            {
                case SquealState.INTRO:
                    if (!GameStatePlayGame.saveData.PlayerData.SquealTutorialDone)
                    {
                        MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdINTRO", this.introLine), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                    }
                    else
                    {
                        MonoProtoFramework.UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
                        if (HasMoneyToPlay())
                        {
                            MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdRETURNINTRO", this.introLine), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                        }
                        else
                        {
                            MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdNOMONEY", this.introLine), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                        }
                    }
                    // Shows A after controller use, otherwise the name of the key mapped to UI
                    // accept.
                    mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Continue", new Point(BaseGame.GameWindowWidth - 480, 300));
                    break;
                case SquealState.TUTORIAL:
                    MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdTUTORIAL", 0), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                    mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Continue", new Point(BaseGame.GameWindowWidth - 480, BaseGame.GameWindowHeight - 100));
                    break;
                case SquealState.DECLINE:
                    MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdLEAVE_IMMEDIATE", 0), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                    mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Continue", new Point(BaseGame.GameWindowWidth - 480, BaseGame.GameWindowHeight - 100));
                    break;
                case SquealState.GAME_CHOICE:
                    MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdINTRO", this.introLine), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                    MonoProtoFramework.UI_Helpers.DrawCenteredMiniBox(game, "Start game?", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 130));
                    // The price appears only once the tutorial is done, because only that path
                    // through GAME_CHOICE charges brass.
                    mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", GameStatePlayGame.saveData.PlayerData.SquealTutorialDone ? GetBrassAcceptString() : "Accept", new Point(pos1 - 40, pos1down));
                    mouseOverExit = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "Exit", new Point(BaseGame.GameWindowWidth / 2 + 100, pos1down));
                    break;
                case SquealState.POP:
                case SquealState.LAST_POP:
                    DrawMinigame(game);
                    mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "LMB", "Pop", new Point(BaseGame.GameWindowWidth / 2 - 100, pos1down));
                    break;
                case SquealState.AWAITING_END:
                    DrawMinigame(game);
                    break;
                case SquealState.OFFER:
                    DrawMinigame(game);
                    // Uses the same gate as Update, so the offer panel and its buttons appear only
                    // when the offer can be answered.
                    if (popping == null || popping.countdown <= moveOnFromCountdown)
                    {
                        MonoProtoFramework.UI_Helpers.DrawBoxWithText(game,offerText, new Point(0, 365), GameStatePlayGame.LightGreenTileBoxSource);
                        // Framed slot for the deal item: 128px square, centred horizontally, with
                        // its top 264px above the bottom edge.
                        UI_TileBox box = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth / 2 - 64, BaseGame.GameWindowHeight - 256 - 8, 128, 128), GameStatePlayGame.GreenTileBoxSource);
                        box.Draw(game);
                        MonoProtoFramework.UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[dealitem].spriteIdx, new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 200));
                        MonoProtoFramework.UI_Helpers.DrawCenteredMiniBox(game, LootManager.FullItemLookup[dealitem].Name, new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 160));
                        mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", "Yes", new Point(pos1, pos1down));
                        mouseOverExit = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "No", new Point(BaseGame.GameWindowWidth / 2 + 100, pos1down));
                    }
                    break;
                case SquealState.REPLAY:
                    // Hidden while the pickup message is up, and Update ignores replay input in
                    // that mode too.
                    if (!GameStatePlayGame.player.IsPlayerMode(PlayerMode.AnyKeyDismissRead))
                    {
                        MonoProtoFramework.UI_Helpers.DrawBoxWithText(game, TextManager.GiveMeSpecificTextFromGroup("GnomeEdENDGAME", 0), new Point(0, 100), GameStatePlayGame.LightGreenTileBoxSource);
                        mouseOverAccept = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", GetBrassAcceptString(), new Point(pos1, pos1down));
                        mouseOverExit = MonoProtoFramework.UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "Exit", new Point(BaseGame.GameWindowWidth / 2 + 100, pos1down));
                        MonoProtoFramework.UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
                    }
                    break;
            }
        }
        /// <summary>
        /// Price of one round: 5 brass when shrunk, 10 otherwise.
        /// </summary>
        int AmountToPlay()
        {
            if (GameStatePlayGame.player.IsShrunk)
            {
                return 5;
            }
            return 10;
        }
        bool HasMoneyToPlay()
        {
            return GameStatePlayGame.player.BrassCount >= AmountToPlay();
        }
        void DrawMinigame(BaseGame game)
        {
            for (int i = 0; i < balloons.Count; i++)
            {
                // Balloons are interactive only in POP and LAST_POP. The highlight follows
                // balloonOver.
                balloons[i].Draw(game, squealState == SquealState.POP || squealState == SquealState.LAST_POP, balloonOver == i);
            }

            // Debug aid: holding the keypad plus key draws each hidden prize over its balloon at
            // 0.9 scale.
            if (BaseGame.IsDebugEnabled && BaseGame.IsKeyDown(Keys.Add))
            {
                for (int i = 0; i < balloons.Count; i++)
                {
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[prizeList[balloons[i].prize].Item1].spriteIdx, balloons[i].location.Center,0.9f);
                }
            }
            // Right-aligned prize list 30px from the right edge, one row per prizeList entry every
            // 30px, starting at y=100. The 15th entry lands at y=520.
            int ycount = 100;
            for (int i =0; i < prizeList.Count; i++)
            {
                if (!HasRemovedPrize(i))
                {
                    // A prize whose balloon is not yet removed uses its tier colour, or black
                    // while that balloon's countdown is nonzero. A removed prize is drawn dark
                    // grey.
                    game.DrawStyledString(LootManager.FullItemLookup[prizeList[i].Item1].Name, new Vector2(BaseGame.GameWindowWidth - 30, ycount), IsItemAvailable(i) ? GetTextStyleForTier(prizeList[i].Item2) : TextStyleEnum.PIXEL_55_BLACK, TextAlignment.RIGHT);
                    ycount += 30;
                }
                else
                {
                    game.DrawStyledString(LootManager.FullItemLookup[prizeList[i].Item1].Name, new Vector2(BaseGame.GameWindowWidth - 30, ycount), TextStyleEnum.PIXEL_55_DARKGREY, TextAlignment.RIGHT, null, 0, 0.1f);
                    ycount += 30;
                }
            }
        }

        /// <summary>
        /// Colour per prize tier: 1 white, 2 orchid, 3 blue, 4 light yellow, 5 hot pink. Any other
        /// value falls back to white.
        /// </summary>
        TextStyleEnum GetTextStyleForTier(int tier)
        {
            switch (tier)
            {
                case 1:
                    return TextStyleEnum.PIXEL_55_WHITE;
                case 2:
                    return TextStyleEnum.PIXEL_55_ORCHID;
                case 3:
                    return TextStyleEnum.PIXEL_55_BLUE;
                case 4:
                    return TextStyleEnum.PIXEL_55_LIGHTYELLOW;
                case 5:
                    return TextStyleEnum.PIXEL_55_HOTPINK;
            }
            return TextStyleEnum.PIXEL_55_WHITE;
        }
    }
}
