/*
 * Drives a scripted combat tutorial as an ordered list of states, each either a dialogue bubble or
 * a hands-on exercise. The constructor fills the list for the chosen mode and calls Next, which
 * moves currentState from -1 to 0. From then on Update lets the current state refresh its hints,
 * then advances once the dialogue text has ended or the exercise reports Complete. Next tears down
 * the previous UI, spawns the new state's opponents and items, opens a fresh overlay root and
 * hands it to the state's Begin. Moving past the last state ends the combat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using TopDownEditor.Combat.Items;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.NewUI;
using TopDownEditor.Combat;

namespace TopDownEditor.Combat
{
    class CombatTutorial
    {
        /// <summary>
        /// Indexes by currentState, so it is valid only after Next has run at least once and before
        /// currentState passes the end of the list. The constructor's call to Next covers the first
        /// case.
        /// </summary>
        public TutorialState State { get { return states[currentState]; } }

        #region Sub
        /// <summary>
        /// One tutorial step. Its type decides the bans, opponents and items set at construction,
        /// the hint labels Begin places, and the test Complete applies.
        /// </summary>
        public class TutorialState
        {
            /// <summary>
            /// Set per type in the constructors. A dialogue state bans melee, items and ranged,
            /// leaving block and parry unset.
            /// </summary>
            public bool banMelee, banItems, banRanged, banBlock, banParry;

            public Types type;

            public string dialogue;

            /// <summary>
            /// Opponents to place when the state starts. When this is null, Next leaves whatever
            /// opponents are already present, which is how MeleeBasic and the dialogue states keep
            /// the previous field.
            /// </summary>
            public Dictionary<CharacterNode.Locations, CombatEntityType> spawns;

            /// <summary>
            /// Items handed to the player when the state starts. When this is null, the player's
            /// current items are left alone.
            /// </summary>
            public List<PickupableObject> items;

            TutorialOverlay overlay;

            /// <summary>
            /// Step of the Items hint sequence run by Update; Begin resets it to 0.
            /// </summary>
            int state;

            /// <summary>
            /// Public counters that this class only reads: Complete checks CountShifts for Movement
            /// and CountBlocks for Block.
            /// </summary>
            public int CountBlocks, CountShifts, CountCounters;

            /// <summary>
            /// Counts Complete calls that meet a condition, giving Items and Block a delay of about
            /// 120 updates before they finish.
            /// </summary>
            int timer;

            #region Create
            /// <summary>
            /// Dialogue state: the key is resolved to text immediately, and melee, items and ranged
            /// stay banned while it shows.
            /// </summary>
            public TutorialState(string key)
            {
                type = Types.Dialogue;
                dialogue = TextManager.GiveMeTextFromSingleLineGroup(key);
                banMelee = banItems = banRanged = true;
            }

            /// <summary>
            /// Exercise state. Passing Dialogue here gives no bans, spawns or items, since no case
            /// matches it.
            /// </summary>
            public TutorialState(Types type)
            {
                this.type = type;
                switch (type)
                {
                    case Types.Ranged:
                        banMelee = banItems = banBlock = true;
                        // Four ranged targets fill every opponent slot, including OpponentRight,
                        // which the other layouts here leave empty.
                        spawns = new Dictionary<CharacterNode.Locations, CombatEntityType>
                        {
                            { CharacterNode.Locations.OpponentTop, CombatEntityType.RangedTarget },
                            { CharacterNode.Locations.OpponentLeft, CombatEntityType.RangedTarget },
                            { CharacterNode.Locations.OpponentBottom, CombatEntityType.RangedTarget },
                            { CharacterNode.Locations.OpponentRight, CombatEntityType.RangedTarget }
                        };
                        break;

                    case Types.Movement:
                        banMelee = banItems = banRanged = banBlock = true;
                        spawns = new Dictionary<CharacterNode.Locations, CombatEntityType>
                        {
                            { CharacterNode.Locations.OpponentTop, CombatEntityType.Dummy },
                            { CharacterNode.Locations.OpponentLeft, CombatEntityType.Dummy },
                            { CharacterNode.Locations.OpponentBottom, CombatEntityType.Dummy },
                        };
                        break;

                    case Types.MeleeBasic:
                        // No spawns, so this exercise is fought against the opponents already
                        // standing from earlier states.
                        banItems = banRanged = banBlock = true;
                        break;

                    case Types.MeleeObstacles:
                        banItems = banRanged = banBlock = true;
                        spawns = new Dictionary<CharacterNode.Locations, CombatEntityType>
                        {
                            { CharacterNode.Locations.OpponentTop, CombatEntityType.Dummy },
                            { CharacterNode.Locations.OpponentLeft, CombatEntityType.Dummy },
                            { CharacterNode.Locations.OpponentBottom, CombatEntityType.Dummy },
                        };
                        break;

                    case Types.Items:
                        banMelee = banRanged = banBlock = true;
                        // Three items the player must use up, since Complete for Items waits for
                        // the player's item count to reach zero.
                        items = new List<PickupableObject>()
                        {
                            new PickupableObject(ItemLookup.Tough_Skin_Powder),
                            new PickupableObject(ItemLookup.Bee_Jar),
                            new PickupableObject(ItemLookup.Stink_Bomb)
                        };
                        spawns = new Dictionary<CharacterNode.Locations, CombatEntityType>
                        {
                            { CharacterNode.Locations.OpponentTop, CombatEntityType.Dummy },
                            { CharacterNode.Locations.OpponentLeft, CombatEntityType.Dummy },
                            { CharacterNode.Locations.OpponentBottom, CombatEntityType.Dummy },
                        };
                        break;

                    case Types.Block:
                        // A single Hob at OpponentLeft. Complete sets each opponent's
                        // OverrideNextMove to 0 while this step runs.
                        banMelee = banItems = banRanged = banParry = true;
                        spawns = new Dictionary<CharacterNode.Locations, CombatEntityType>
                        {
                            { CharacterNode.Locations.OpponentLeft, CombatEntityType.Hob }
                        };
                        break;

                    case Types.MeleeBattle:
                        // Three Hobs, with parry and ranged as the only bans.
                        banParry = banRanged = true;
                        spawns = new Dictionary<CharacterNode.Locations, CombatEntityType>
                        {
                            { CharacterNode.Locations.OpponentLeft, CombatEntityType.Hob },
                            { CharacterNode.Locations.OpponentBottom, CombatEntityType.Hob },
                            { CharacterNode.Locations.OpponentTop, CombatEntityType.Hob }
                        };
                        break;
                }
            }
            #endregion

            /// <summary>
            /// Converts a node's world position to overlay coordinates by taking its offset from
            /// the combat origin and halving it. A node at (400, 300) with CombatLocationV at (100,
            /// 100) gives (300, 200) / 2 = (150, 100); integer division drops any odd remainder.
            /// </summary>
            Point NodePosOnScreen(CharacterNode.Locations loc)
            {
                return (Combat.Instance.GetNode(loc).BasePosition - Combat.Instance.CombatLocationV).ToPoint() / new Point(2);
            }

            /// <summary>
            /// Next calls this last, after the overlay root exists. It resets the Items step and
            /// places the type's fixed hint labels. MeleeObstacles, MeleeBattle and Items place
            /// none here; Items gets its hints from Update instead.
            /// </summary>
            public void Begin(UIRoot root)
            {
                state = 0;
                overlay = new TutorialOverlay(root);
                switch (type)
                {
                    case Types.Ranged:
                        // Places the ranged button halfway between the left and right opponent
                        // nodes, nudged 16 left, with the stick hint 16 right and 16 up from that
                        // midpoint. With nodes at (100, 50) and (200, 50), the button lands at
                        // (134, 50).
                        overlay.AddControlLabel((NodePosOnScreen(CharacterNode.Locations.OpponentLeft) + NodePosOnScreen(CharacterNode.Locations.OpponentRight)) / new Point(2) + new Point(-16, 0),
                           "", Input.CombatActions.Ranged, InputIcon.Alts.None, InputIcon.MouseMotions.HoldRightClick);
                        overlay.AddControlLabel((NodePosOnScreen(CharacterNode.Locations.OpponentLeft) + NodePosOnScreen(CharacterNode.Locations.OpponentRight)) / new Point(2) + new Point(16, -16),
                            "", Input.CombatActions.None, InputIcon.Alts.RightStickCircle);

                            break;

                    case Types.Movement:
                        overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerTop) + new Point(0, -48), "", UIManagerBase.Actions.Up, InputIcon.Alts.LeftStick_Up);
                        overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerBottom) + new Point(0, 16), "", UIManagerBase.Actions.Down, InputIcon.Alts.LeftStick_Down);
                        break;

                    case Types.MeleeBasic:
                        overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.OpponentTop) + new Point(0, 16), "", Input.CombatActions.OppTop, InputIcon.Alts.None, InputIcon.MouseMotions.Click);
                        overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.OpponentLeft) + new Point(0, 16), "", Input.CombatActions.OppLeft, InputIcon.Alts.None, InputIcon.MouseMotions.Click);
                        overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.OpponentBottom) + new Point(0, 16), "", Input.CombatActions.OppBottom, InputIcon.Alts.None, InputIcon.MouseMotions.Click);
                        break;

                    case Types.MeleeObstacles:
                    case Types.MeleeBattle:
                    case Types.Items:
                        break;

                    case Types.Block:
                        overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerMiddle) + new Point(-48, 0), "", Input.CombatActions.Block);
                        break;
                }
            }

            /// <summary>
            /// Only the Items type acts here, through a small step machine that swaps hint labels
            /// as the player opens the item UI, holds an item and uses it.
            /// </summary>
            public void Update()
            {
                switch (type)
                {
                    case Types.Items:
                        switch (state)
                        {
                            // Step 0 clears old labels, shows the item button and moves to step 1
                            // within the same call.
                            case 0:
                                overlay.children.Clear();
                                overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerMiddle) + new Point(-96, -16), "", Input.CombatActions.Item);
                                state = 1;
                                break;

                            case 1:
                                // Waits until UIManagerBase reports an active UI before showing
                                // the accept and left/right hints.
                                if (!UIManagerBase.Instance.IsUIActive) break;
                                overlay.children.Clear();
                                overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerMiddle) + new Point(-96, -16), "", UIManagerBase.Actions.Accept);
                                overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerMiddle) + new Point(-128, -20), "", UIManagerBase.Actions.Left, InputIcon.Alts.LeftStick_Left);
                                overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.PlayerMiddle) + new Point(-64, -20), "", UIManagerBase.Actions.Right, InputIcon.Alts.LeftStick_Right);
                                state = 2;
                                break;

                            case 2:
                                // If the UI closes without an item held, the sequence returns to
                                // step 0 to show the item button again. If the UI is still open
                                // with nothing held, it keeps waiting.
                                if (!UIManagerBase.Instance.IsUIActive && Combat.Instance.Player.HeldItem == null)
                                {
                                    state = 0;
                                    break;
                                }
                                else if (Combat.Instance.Player.HeldItem == null)
                                    break;
                                // Once an item is held, the hint moves to the middle obstacle
                                // node.
                                overlay.children.Clear();
                                overlay.AddControlLabel(NodePosOnScreen(CharacterNode.Locations.ObstacleMiddle),
                                    "", UIManagerBase.Actions.Accept, InputIcon.Alts.None, InputIcon.MouseMotions.Click);
                                state = 3;
                                break;

                            case 3:
                                // When the UI closes, the sequence restarts at step 0, so the
                                // hints repeat for each remaining item.
                                if (!UIManagerBase.Instance.IsUIActive)
                                {
                                    state = 0;
                                }
                                break;
                        }
                        break;
                }
            }

            /// <summary>
            /// Polled once per Update by CombatTutorial while an exercise runs; returning true
            /// makes it call Next.
            /// </summary>
            public bool Complete()
            {
                switch (type)
                {
                    case Types.Movement:
                        // Needs at least five shifts and the player standing at its move target.
                        if (CountShifts >= 5 && Combat.Instance.Player.ReachedTarget)
                            return true;
                        break;

                    case Types.Ranged:
                    case Types.MeleeBasic:
                    case Types.MeleeObstacles:
                        if (Combat.Instance.CountOpponents == 0)
                            return true;
                        break;

                    case Types.Items:
                        // timer advances only while the player holds no items and is never reset,
                        // so the step finishes after 120 empty-handed calls counted in total.
                        if (Combat.Instance.Player.Items.Count == 0)
                            timer++;
                        if (timer >= 120)
                            return true;
                        break;

                    case Types.Block:
                        // After the first block, timer advances on every call, and because the
                        // test is >, this returns true on the 121st such call.
                        if (CountBlocks > 0)
                            timer++;
                        if (timer > 120)
                            return true;

                        // Runs on every call until the step completes, setting each opponent's
                        // OverrideNextMove to 0.
                        foreach (var opp in Combat.Instance.opponents)
                        {
                            opp.OverrideNextMove = 0;
                        }
                        break;

                    case Types.MeleeBattle:
                        // Never returns true here. Once all opponents are gone it calls
                        // WinBattle(true) instead, so Update never advances past this state
                        // through Complete.
                        if (Combat.Instance.CountOpponents == 0)
                            Combat.Instance.WinBattle(true);
                        break;
                }
                return false;
            }

            public enum Types
            {
                Dialogue,
                Movement,
                MeleeBasic,
                MeleeObstacles,
                MeleeBattle,
                Items,
                Block,
                Ranged
            }
        }

        public enum Modes
        {
            Melee,
            Ranged,
        }

        #endregion

        /// <summary>
        /// Ordered tutorial steps. Dialogue and exercise states alternate, starting and ending with
        /// dialogue.
        /// </summary>
        List<TutorialState> states;

        /// <summary>
        /// Index into states. It is -1 until the constructor's Next and equals states.Count once
        /// the tutorial has ended.
        /// </summary>
        int currentState;

        /// <summary>
        /// Overlay root of the current state, destroyed and recreated by Next.
        /// </summary>
        UIRoot overlay;

        /// <summary>
        /// Bubble of the most recent dialogue state; Update reads it only while a dialogue state is
        /// current.
        /// </summary>
        DialogueBubble dialogue;

        public CombatTutorial(Modes mode)
        {
            states = new List<TutorialState>(32);
            // setup
            switch (mode)
            {
                case Modes.Melee:
                    SetupMelee();
                    break;

                case Modes.Ranged:
                    SetupRanged();
                    break;
            }
            // Next increments before use, so starting at -1 makes the first state index 0.
            currentState = -1;

            Next();
        }

        #region Create
        void SetupMelee()
        {
            // Thirteen states: seven dialogues with the exercises Movement, MeleeBasic,
            // MeleeObstacles, Items, Block and MeleeBattle between them.
            states.Add(new TutorialState("Combat_Tutorial_Melee_0"));

            states.Add(new TutorialState(TutorialState.Types.Movement));
            states.Add(new TutorialState("Combat_Tutorial_Melee_1"));

            states.Add(new TutorialState(TutorialState.Types.MeleeBasic));
            states.Add(new TutorialState("Combat_Tutorial_Melee_2"));

            states.Add(new TutorialState(TutorialState.Types.MeleeObstacles));
            states.Add(new TutorialState("Combat_Tutorial_Melee_3"));

            states.Add(new TutorialState(TutorialState.Types.Items));
            states.Add(new TutorialState("Combat_Tutorial_Melee_4"));

            states.Add(new TutorialState(TutorialState.Types.Block));
            states.Add(new TutorialState("Combat_Tutorial_Melee_5"));

            states.Add(new TutorialState(TutorialState.Types.MeleeBattle));
            states.Add(new TutorialState("Combat_Tutorial_Melee_6"));
        }

        void SetupRanged()
        {
            states.Add(new TutorialState("Combat_Tutorial_Ranged_0"));

            states.Add(new TutorialState(TutorialState.Types.Ranged));
            states.Add(new TutorialState("Combat_Tutorial_Ranged_1"));
        }
        #endregion

        public void Update()
        {
            // State.Update runs before the advance check, so on a frame that calls Next it has
            // already acted for the old state.
            State.Update();
            switch (State.type)
            {
                case TutorialState.Types.Dialogue:
                    // Dialogue advances once the bubble reports the end of its text. Meanwhile,
                    // every opponent's stamina is set to 0 on each frame.
                    if (dialogue.EndOfText)
                        Next();
                    foreach (var opp in Combat.Instance.opponents)
                    {
                        opp.Stamina = 0f;
                    }
                    break;

                default:
                    // During exercises, arrows are refilled to MaxArrows whenever they reach zero
                    // or below.
                    if (Combat.Instance.Player.Arrows <= 0)
                        Combat.Instance.Player.Arrows = Combat.Instance.Player.MaxArrows;
                    if (State.Complete())
                        Next();
                    break;
            }
        }

        public void Next()
        {
            // This runs before the index moves, on every call including the first and the final
            // one.
            UIManagerBase.Instance.RequestCloseRoot();
            currentState++;
            overlay?.Destroy();
            // Past the last state, the melee tutorial mode grants skill 1 to the player and the
            // combat ends. No new overlay is created after the old one was destroyed above.
            if (currentState >= states.Count)
            {
                if (Combat.Instance.Mode == Combat.Modes.MeleeTutorial)
                    GameStatePlayGame.player.SkillAcquired(1);
                Combat.Instance.End();
                return;
            }

            // Before the next state is set up, a won battle is cleared and Item.ClearAll runs.
            if (Combat.Instance.BattleWon)
                Combat.Instance.ClearWonBattle();
            Item.ClearAll();


            switch (State.type)
            {
                case TutorialState.Types.Dialogue:
                    // Dialogue gets its own root with no blur and time left running, so combat
                    // keeps updating behind the bubble.
                    var tempRoot = UIManagerBase.Instance.AddNewRoot();
                    tempRoot.BlurGameWorld = Blurer.Modes.None;
                    tempRoot.IsPausingTime = false;
                    dialogue = new DialogueBubble(tempRoot, new Point(0, 16), 300, 3, UIElementBase.Directions.Down).Align(UIElementBase.Aligns.Center) as DialogueBubble;
                    dialogue.SetText(State.dialogue);
                    break;

                default:

                    if (State.spawns != null)
                    {
                        Combat.Instance.opponents.Clear();
                        foreach (var spawn in State.spawns)
                            Combat.Instance.AddOpponent(spawn.Key, new CombatRoomSpawn(spawn.Value));
                    }

                    if (State.items != null)
                    {
                        Combat.Instance.Player.SetItems(State.items);
                    }
                    break;
            }

            // The overlay is made after the per-type setup and handed to Begin.
            // UpdateOverlayEvenDuringModal keeps it updating while a modal UI is open.
            overlay = UIManagerBase.Instance.AddNewOverlayRoot();
            overlay.UpdateOverlayEvenDuringModal = true;
            State.Begin(overlay);
        }
    }
}
