/*
 * Runs the betting screen shown before a pig race, where the player picks a racer and a brass
 * stake. Setup must run first: it binds the active racing event and can swap the player's mount
 * into the field in place of one racer. It then registers this screen's input actions under the
 * RACING input id, and Cleanup removes them again. Update reacts to input and Draw renders the
 * field, but Draw also changes the selection on mouse hover and rebuilds the arrow rectangles, so
 * Update's click tests use positions from the previous Draw. StartRace passes the chosen index and
 * stake to the event and sets EnterRace, which makes GetModeToReturnTo send the player to
 * race-watching mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class UI_AnimalRacing : UI_ScreenBase
    {
        /// <summary>
        /// Index into the enumeration order of RacingCreatures; Draw matches it against its loop
        /// counter, and PressLeft and PressRight clamp it without wrapping.
        /// </summary>
        protected int pigToBetOn = 0;
        /// <summary>
        /// Starts at 1 on every Setup; it stays within MIN_BET..MAX_BET and can only rise while the
        /// player's brass exceeds it (see CanBetHigher).
        /// </summary>
        protected int amountToBet = 1;
        int MIN_BET = 1;
        int MAX_BET = 10;

        /// <summary>
        /// Set only by StartRace and cleared by ResetValues; leaving through the exit key keeps it
        /// false, so the base return mode is used.
        /// </summary>
        protected bool EnterRace = false;

        /// <summary>
        /// Rebuilt on every Draw and hit-tested in Update, so they hold default values until the
        /// first Draw.
        /// </summary>
        private Rectangle upArrow;
        private Rectangle downArrow;
        /// <summary>
        /// Holds the last Draw's result from DrawControlHint; a primary click while it is true
        /// starts the race.
        /// </summary>
        private bool mouseOverBet;
        /// <summary>
        /// Returns the event's own dictionary, so the Add and Remove in Setup change the event's
        /// racer list directly.
        /// </summary>
        private Dictionary<ScriptSim_Animal, RacingInfo> RacingCreatures { get { return associatedEvent.AnimalsRacing; } }

        private bool playersRideIncluded;
        private PigRacingEvent associatedEvent;

        public override PlayerMode GetModeToReturnTo()
        {
            // A race entered from this screen switches to watching it; any other exit defers to
            // the base screen.
            if (EnterRace)
                return PlayerMode.PigRacingWatch;
            else
                return base.GetModeToReturnTo();
        }
        public UI_AnimalRacing(PlayerEntity parent) : base(parent)
        {
        }

        /// <summary>
        /// Replaces the last racer enumerated with a new sim built from the animal the player
        /// rides. The new sim gets the RacingPig script, starts at the replaced racer's location,
        /// and inherits its RacingInfo, and with it that racer's odds. ResetValues runs before
        /// SetupKeys, so the new key actions never see a stale selection or stake.
        /// </summary>
        internal void Setup(bool enterPlayersRide)
        {
            associatedEvent = GameStatePlayGame.worldEventSystem.GetActiveRacingEvent();
            ResetValues();
            playersRideIncluded = enterPlayersRide;
            if (playersRideIncluded)
            {
                ScriptSim_Animal _animal = GameStatePlayGame.player.RidingThis as ScriptSim_Animal;
                
                if (_animal != null) {
                    ScriptSim_Animal createdSim = null;
                    // Walks the whole dictionary only to keep its last key, which becomes the
                    // racer to replace.
                    foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in RacingCreatures)
                    {
                        createdSim = pair.Key;
                    }

                    ScriptSim_Animal saRacePig = SimManager.CreateSim(_animal.ToString()) as ScriptSim_Animal;
                    saRacePig.Script = "RacingPig";
                    saRacePig.SetAndUseStartLocation(createdSim.moveComp.Location.X, createdSim.moveComp.Location.Y);

                    // Adding before removing matters: the indexer needs the old key to fetch its
                    // RacingInfo, which the new key then shares.
                    RacingCreatures.Add(saRacePig, RacingCreatures[createdSim]);
                    RacingCreatures.Remove(createdSim);
                }
            }    
            SetupKeys();
        }
        public override void Cleanup()
        {
            // Removes every action registered under the RACING id, including ones added outside
            // SetupKeys.
            base.Cleanup();
            ClearKeys();
        }

        protected void SetupKeys()
        {
            // Keyboard goes through the keybinding mappings, while gamepad sticks and the d-pad
            // are bound straight on the input manager below. Up and down change the stake, left
            // and right change the racer, and each binding uses KeyBindingType.DOWN with 0.2.
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RACING, MappingLookup.UI_DOWN, KeyBindingType.DOWN, PressDown, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RACING, MappingLookup.UI_UP, KeyBindingType.DOWN, PressUp, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RACING, MappingLookup.UI_LEFT, KeyBindingType.DOWN, PressLeft, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RACING, MappingLookup.UI_RIGHT, KeyBindingType.DOWN, PressRight, 0.2);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.DOWN, KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.UP, KeyBindingType.DOWN, 0.2), PressUp);

            // Left-stick diagonals count as vertical moves, so they change the stake and not the
            // racer.
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.LEFT_DOWN, KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.LEFT_UP, KeyBindingType.DOWN, 0.2), PressUp);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, Buttons.DPadLeft, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, Buttons.DPadRight, KeyBindingType.DOWN, 0.2), PressRight);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, Buttons.DPadDown, KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, Buttons.DPadUp, KeyBindingType.DOWN, 0.2), PressUp);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.LEFT, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.RIGHT, KeyBindingType.DOWN, 0.2), PressRight);

            // Right-stick diagonals go the other way: down-right selects the previous racer and
            // up-right the next.
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.RIGHT_DOWN, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RACING, StickDirection.RIGHT_UP, KeyBindingType.DOWN, 0.2), PressRight);
        }
        private void ClearKeys()
        {
            BaseGame.inputManager.RemoveAllKeyActionsForID((int)InputManagerID.RACING);
        }
        private void ResetValues()
        {
            EnterRace = false;
            pigToBetOn = 0;
            amountToBet = 1;
        }

        internal override void Update()
        {
            // Accept is read before the mouse handling, so a frame that both accepts and clicks
            // the bet hint calls StartRace twice.
            if (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT))
            {
                StartRace();
            }

            // Each frame moves the stake at most one step, whatever the size of the scroll.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                PressUp();
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                PressDown();
            // Mouse clicks are ignored while a controller was the last device used. One click is
            // tested against the up arrow, the down arrow and the bet hint independently.
            if (!BaseGame.LastUsedController && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                if (upArrow.Intersects(BaseGame.mouseInput.MousePosition))
                    PressUp();
                if (downArrow.Intersects(BaseGame.mouseInput.MousePosition))
                    PressDown();
                if (mouseOverBet)
                    StartRace();
            }

            if (IsExitKeyPressed())
            {
                Finished = true;
            }
        }

        protected virtual void StartRace()
        {
            // The event gets the racer index and the stake before the music switches. The flags
            // come last, and Finished closes the screen.
            associatedEvent.PrepareForRacing(pigToBetOn, amountToBet);
            GameStatePlayGame.SwitchMusic("[EVENT] Pig Racing (Loop)", true, false, false, true);

            EnterRace = true;
            Finished = true;
        }

        private void PressRight()
        {
            pigToBetOn++;
            // Clamps without wrapping, so the right end of the field holds. With an empty field
            // the bound is -1.
            if (pigToBetOn > RacingCreatures.Count - 1)
                pigToBetOn = RacingCreatures.Count - 1;
        }
        private void PressLeft()
        {
            pigToBetOn--;
            if (pigToBetOn < 0)
                pigToBetOn = 0;
        }
        protected void PressUp()
        {
            if (CanBetHigher())
            {
                // The tick plays only when CanBetHigher allows a step, so holding up at the limit
                // is silent.
                SoundManager.PlaySound("UITick", 1f, 0f, false);
                amountToBet++;
                if (amountToBet > MAX_BET)
                    amountToBet = MAX_BET;
            }
        }
        private void PressDown()
        {
            if (CanBetLower())
            {
                // Mirrors PressUp: no sound and no change once the stake is at MIN_BET.
                SoundManager.PlaySound("UITick", 1f, 0f, false);
                amountToBet--;
                if (amountToBet < MIN_BET)
                    amountToBet = MIN_BET;
            }
        }

        internal override void Draw(BaseGame game)
        {
            int i = 0;
            // Racers are spaced evenly across 872 pixels starting 400 left of screen centre. With
            // 4 racers the gap is 872 / 4 = 218, so on a 1920-wide window they sit at x 560, 778,
            // 996 and 1214. Math.Max keeps an empty field from dividing by zero.
            int boundary = 872 / Math.Max(1, RacingCreatures.Count);
            int start = BaseGame.GameWindowWidth / 2 - 400;
            UI_TileBox tb = new UI_TileBox(new Rectangle(140, 80, BaseGame.GameWindowWidth - 300, 230), GameStatePlayGame.CompleteDarkTileBoxSource);
            tb.Draw(game);

            foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in RacingCreatures)
            {
                Rectangle animalRect = new Rectangle(start + i * boundary, 100, 128, 128);
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(pair.Key.GetDefaultSprite()), animalRect, Color.White);
                if (animalRect.Intersects(BaseGame.mouseInput.MousePosition))
                {   
                    // Hovering selects a racer only when the mouse actually moved, so a still
                    // cursor does not override keyboard or stick choices.
                    if (!BaseGame.LastUsedController && BaseGame.mouseInput.HasMouseLocationChanged())
                        pigToBetOn = i;
                }
                if (pigToBetOn == i)
                {
                    UI_Helpers.DrawItemSelectHighlight(game, animalRect.Center + new Point(0, 8), new Point(60), true);
                    game.DrawStyledString("Betting on " + pair.Key.Name, new Vector2(animalRect.Center.X, 95), TextStyleEnum.MINI_HEADLINE_STYLE, TextAlignment.MIDDLE);
                }
                // Odds come from each racer's RacingInfo and are drawn under every racer, selected
                // or not.
                game.DrawStyledString(pair.Value.Odds + " to 1", new Vector2(animalRect.Center.X, 250), TextStyleEnum.MINI_HEADLINE_STYLE, TextAlignment.MIDDLE);
                i++;
            }

            UI_Helpers.DrawFixedBoxsizeTextElement(game, "", new Rectangle(BaseGame.GameWindowWidth / 2 - 100, 330, 250, 50), 3311, TextStyleEnum.MINI_HEADLINE_STYLE);
            game.DrawString("Betting Amount", new Vector2(BaseGame.GameWindowWidth / 2 - 100, 330 + 14), Color.White);
            UI_Helpers.DrawBrassAmount(game, amountToBet, new Vector2(BaseGame.GameWindowWidth / 2 + 120, 330 + 14));

            // Drawing the hint also records whether the mouse is over it, for the next Update.
            mouseOverBet = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Racing_Bet, MappingLookup.UI_ACCEPT);

            int x = (BaseGame.GameWindowWidth / 2);
            int y = 300;
            int s = 32;
            // Both arrows are 32-pixel squares at horizontal centre, the down arrow 80 pixels
            // below the up arrow.
            upArrow = new Rectangle(x, y, s,s);
            downArrow = new Rectangle(x, y + 80, s, s);
            // An arrow is hidden when the stake cannot move that way. When shown, it uses the
            // pressed sprite while the matching input is held or the mouse hovers it, otherwise
            // the idle sprite.
            if (CanBetHigher())
            {
                if (BaseGame.currentGamePadState.IsButtonDown(Buttons.A) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP) || BaseGame.currentGamePadState.ThumbSticks.Left.Y > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || upArrow.Intersects(BaseGame.mouseInput.MousePosition))
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25146), upArrow, Color.White);
                else
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25123), upArrow, Color.White);
            }
            if (CanBetLower())
            {
                if (BaseGame.currentGamePadState.IsButtonDown(Buttons.B) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) || BaseGame.currentGamePadState.ThumbSticks.Left.Y < -ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || downArrow.Intersects(BaseGame.mouseInput.MousePosition))
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25147), downArrow, Color.White);
                else
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25124), downArrow, Color.White);
            }

            UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
        }

        protected bool CanBetLower()
        {
            return amountToBet > MIN_BET;
        }
        protected bool CanBetHigher()
        {
            // Needs brass strictly above the current stake. With 5 brass, a stake of 4 may rise to
            // 5, but at 5 the test 5 > 5 fails, so the stake never exceeds the brass.
            return amountToBet < MAX_BET && GameStatePlayGame.player.BrassCount > amountToBet;
        }
        
        /// <summary>
        /// Nothing is cached by resolution: Draw recomputes every position from the window width
        /// each frame.
        /// </summary>
        internal override void ResolutionChange()
        {

        }
    }
}
