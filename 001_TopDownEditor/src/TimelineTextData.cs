/*
 * Holds the dialogue rows of a cutscene timeline: one row type for text-dynamic events and one for
 * text-prompt events, each behind the TimelineData overrides the editor uses to add, find, remove,
 * sort and list events. During playback AddAnyTextToDraw is called with the current tick. In
 * cutscene mode it opens or reuses a dialogue box on each event's start tick, spawns crowd chatter
 * above character rows, and chains joined boxes to the next event through FindNextText; otherwise
 * it gathers the events whose text should be drawn this tick. The cutscene's dialogue box, its
 * persistent flag and the playhead on the TimelineView are shared state that these calls read and
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor
{
    /// <summary>
    /// Row of dialogue events with on-screen positions; the editor colors it dark blue.
    /// </summary>
    public class TimelineTextDynamicData : TimelineData
    {
        public List<TextDynamicKeyEvent> keyEvents = new List<TextDynamicKeyEvent>();

        /// <summary>
        /// Tag given to each dialogue box root created here.
        /// </summary>
        public const string UI_TAG = "TimelineTextDynamicData";

        public TimelineTextDynamicData() { }

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        /// <summary>
        /// Sorted by StartTick only; List.Sort is not stable, so events with equal starts may
        /// change order.
        /// </summary>
        internal override void OrderKeyEventsByTime()
        {
            keyEvents.Sort(delegate(TextDynamicKeyEvent setA, TextDynamicKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
        }

        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                yield return keyEvents[i];
            }
        }

        public override KeyEvent AddEvent(int startTime, int duration)
        {
            TextDynamicKeyEvent newEvent;
            // Holding Shift with a debugger attached creates a SpecialKeyEvent marker instead;
            // both kinds start at the center of the camera window.
            if (BaseGame.IsShiftDown() && System.Diagnostics.Debugger.IsAttached)
            {
                newEvent = new SpecialKeyEvent()
                {
                    StartTick = startTime,
                    Duration = duration,
                    OnscreenPosition = BaseGame.CameraWindowRect.Center
                };
            }
            else
            {
                newEvent = new TextDynamicKeyEvent()
                {
                    StartTick = startTime,
                    Duration = duration,
                    OnscreenPosition = BaseGame.CameraWindowRect.Center
                };
            }
            keyEvents.Add(newEvent);

            return newEvent;
        }

        /// <summary>
        /// Places a plain TextDynamicKeyEvent right after the selected one, with the same duration,
        /// position and text key. Character, pause and join settings are not carried over, and
        /// events of other types are ignored.
        /// </summary>
        internal override void DuplicateSelectedEvent(KeyEvent keyEvent)
        {
            var asTextDynamic = keyEvent as TextDynamicKeyEvent;
            if (asTextDynamic != null)
            {
                var newEvent = new TextDynamicKeyEvent()
                {
                    StartTick = keyEvent.EndTime,
                    Duration = keyEvent.Duration,
                    OnscreenPosition = keyEvent.GetStartPosition(),
                    TextKey = asTextDynamic.TextKey
                };
                keyEvents.Add(newEvent);
            }
        }

        /// <summary>
        /// Returns the first event in list order whose inclusive range contains location, or null.
        /// </summary>
        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (location >= keyEvents[i].StartTick && location <= keyEvents[i].StartTick + keyEvents[i].Duration)
                {
                    return keyEvents[i];
                }
            }

            return null;
        }

        public override Color GetColor()
        {
            return Color.DarkBlue;
        }

        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.TEXT_DYNAMIC;
        }

        public override string GetName()
        {
            return "Text Dynamic";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            keyEvents.Remove(selected as TextDynamicKeyEvent);
        }

        /// <summary>
        /// Latest StartTick on the row, or 0 when the row is empty.
        /// </summary>
        public override int GetFurtherKeyStart()
        {
            int furthestTime = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > furthestTime)
                {
                    furthestTime = keyEvents[i].StartTick;
                }
            }

            return furthestTime;
        }

        /// <summary>
        /// Playback hook called with the current tick. In cutscene mode with
        /// NewUI.Settings.General, it drives dialogue boxes and crowd text directly and adds
        /// nothing to textToDraw; otherwise it collects the events to draw.
        /// </summary>
        internal void AddAnyTextToDraw(int currentTime, List<TextDynamicKeyEvent> textToDraw, bool waitForPlayerInput, TimelineView timeline, TimelineRow row)
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (NewUI.Settings.General && GameStatePlayGame.CutsceneMode)
                {
                    // Events voiced by "Crowd" spawn floating text every tenth update frame
                    // instead of using the dialogue box.
                    if (keyEvents[i].IsInTime(currentTime) && keyEvents[i].OverrideCharacter == "Crowd")
                    {
                        if (BaseGame.UpdateFrames % 10 == 0)
                        {
                            // Makes up to 100 random row picks to find a character row, other than
                            // the HighPriest tag, with an event at this tick; the text goes 64
                            // right and 32 up from that event's start.
                            for (int j = 0; j < 100; j++)
                            {
                                var rowToUse = timeline.cutsceneData.rows[BaseGame.randgenerator.Next(timeline.cutsceneData.rows.Count)];
                                if (rowToUse.associatedData.GetRowType() == TimelineRowType.CHARACTER)
                                {
                                    var rowData = rowToUse.associatedData as TimelineCharacterData;
                                    if (rowData?.CharacterTag != "HighPriest" && rowData?.GetKeyEventAtTime(currentTime) != null)
                                    {
                                        Vector2 talkingLocation = rowData.GetKeyEventAtTime(currentTime).GetStartPosition().ToVector2() + new Vector2(64, -32);
                                        bool spawnThought = true;
                                        foreach (var tempText in GameStatePlayGame.CutsceneThing.overlayRoot.AllElements)
                                        {
                                            if (tempText is NewUI.Overlays.SummaryInfo.TempText asTempText)
                                            {
                                                // If text already sits within 96 units of the spot,
                                                // the whole method ends for this tick, so later
                                                // events on this row are skipped too.
                                                if (Vector2.Distance(asTempText.Position, talkingLocation) < 96)
                                                {
                                                    spawnThought = false;
                                                    return;
                                                }
                                            }
                                        }

                                        if (spawnThought)
                                        {
                                            var tempText = new NewUI.Overlays.SummaryInfo.TempText(GameStatePlayGame.CutsceneThing.overlayRoot);

                                            // The cutscene's override context replaces the event's
                                            // own key when it is set.
                                            var textKey = GameStatePlayGame.CutsceneThing.TextOverrideContext ?? keyEvents[i].TextKey;
                                            tempText.InitText(TextManager.Get(textKey), talkingLocation, UILabel.WriteStyles.CenterBlack, false, 180);
                                            tempText.Parent.BringChildToTop(tempText);
                                            // Only one spawn per crowd event per tick.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else if (keyEvents[i].IsStartTime(currentTime))
                    {
                        // On an event's start tick a new dialogue box is opened, or the persistent
                        // box left by a joined event is reused and shaken.
                        var cutscene = GameStatePlayGame.CutsceneThing;
                        if (!cutscene.persistentDialogueBox || cutscene.dialogueBox == null)
                        {
                            // A non-empty OverrideCharacter names the speaker by string; otherwise
                            // CharacterID picks the speaker.
                            var newDialogueBox = keyEvents[i].OverrideCharacter?.Length > 0 ? new NewUI.DialogueBox(UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.DEFAULT, UI_TAG), keyEvents[i].OverrideCharacter, null, null, 3) : new NewUI.DialogueBox(UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.DEFAULT, UI_TAG), keyEvents[i].CharacterID, null, 3);
                            newDialogueBox.Root.BlurGameWorld = Blurer.Modes.None;
                            newDialogueBox.AddShadow(false);
                            GameStatePlayGame.CutsceneThing.dialogueBox = newDialogueBox;
                        }
                        else
                        {
                            cutscene.dialogueBox.Shake(0.66f, UIElementBase.ShakeModes.VERTICAL);
                        }

                        // The flag carries to the next start tick, where it decides whether this
                        // box is reused.
                        if (keyEvents[i].JoinDialogueBoxToNext)
                        {
                            cutscene.persistentDialogueBox = true;
                        }
                        else
                        {
                            cutscene.persistentDialogueBox = false;
                        }

                        // The end action is cleared first so an action from an earlier joined
                        // event does not fire. A new one is set only when a later start exists on
                        // this row, and on dismissal it moves the playhead there.
                        cutscene.dialogueBox.ClearEndAction();
                        if (keyEvents[i].JoinDialogueBoxToNext && FindNextText(timeline, row, false))
                        {
                            cutscene.dialogueBox.SetEndAction(delegate()
                            {
                                FindNextText(timeline, row, true);
                            });
                        }

                        // Text precedence: the cutscene's override context, then a substitute for
                        // this key, then the key's own line.
                        if (cutscene.TextOverrideContext != null)
                        {
                            cutscene.dialogueBox.SetText(TextManager.GiveMeTextFromSingleLineGroup(GameStatePlayGame.CutsceneThing.TextOverrideContext, null, true), false);
                        }
                        else if (GameStatePlayGame.CutsceneThing.TextTagSubstitutes.ContainsKey(keyEvents[i].TextKey))
                        {
                            cutscene.dialogueBox.SetText(TextManager.GetSub(keyEvents[i].TextKey, GameStatePlayGame.CutsceneThing.TextTagSubstitutes[keyEvents[i].TextKey]), false);
                        }
                        else
                        {
                            cutscene.dialogueBox.SetText(TextManager.GiveMeTextFromSingleLineGroup(keyEvents[i].TextKey, null, true), false);
                        }
                    }
                }
                else if (keyEvents[i].IsInTime(currentTime) && keyEvents[i].ShouldDrawText(!waitForPlayerInput))
                {
                    // Outside cutscene mode, ShouldDrawText gets !waitForPlayerInput as
                    // playerDismissed, so base events draw only while waiting for player input and
                    // special events never draw.
                    textToDraw.Add(keyEvents[i]);
                }
            }
        }

        /// <summary>
        /// Scans forward tick by tick from the current playing time for the next event start on
        /// this row, up to the cutscene duration. The scan begins after the current tick, so an
        /// event starting now is not found again. With andActionIt the playhead is set one tick before that start, so the next
        /// advance lands exactly on it, and the wait for accept is released.
        /// </summary>
        private bool FindNextText(TimelineView timeline, TimelineRow row, bool andActionIt)
        {
            // Scanning starts one past the playhead: with playingTime 50 and the next start at 80,
            // andActionIt sets playingTime to 79.
            int currentTime = timeline.playingTime + 1;

            while (true)
            {
                foreach (var keyEvent in row.associatedData.GetKeyEvents())
                {
                    if (keyEvent.IsStartTime(currentTime))
                    {
                        if (andActionIt)
                        {
                            timeline.playingTime = currentTime - 1;
                            timeline.WaitingForAcceptOnTextOrUI = false;
                        }
                        return true;
                    }
                }

                currentTime++;
                // The check follows the increment, so starts at or after Duration are not found,
                // apart from the first tick tested.
                if (currentTime >= timeline.cutsceneData.Duration)
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// True when a SpecialKeyEvent starts in (time - timeframe, time]; time 100 with timeframe
        /// 10 covers starts 91 to 100.
        /// </summary>
        internal bool HasSpecialKey(int time, int timeframe)
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > time - timeframe && keyEvents[i].StartTick <= time && keyEvents[i] is SpecialKeyEvent)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Row of text prompts, which carry a text key and a character but no position; the editor
    /// colors it purple.
    /// </summary>
    public class TimelineTextPromptData : TimelineData
    {
        public List<TextPromptKeyEvent> keyEvents = new List<TextPromptKeyEvent>();

        public TimelineTextPromptData() { }

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        internal override void OrderKeyEventsByTime()
        {
            keyEvents.Sort(delegate(TextPromptKeyEvent setA, TextPromptKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
        }

        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                yield return keyEvents[i];
            }
        }

        /// <summary>
        /// New prompts carry only timing; TextKey and CharacterID keep their defaults.
        /// </summary>
        public override KeyEvent AddEvent(int startTime, int duration)
        {
            var newEvent = new TextPromptKeyEvent()
            {
                StartTick = startTime,
                Duration = duration,
            };
            keyEvents.Add(newEvent);

            return newEvent;
        }

        /// <summary>
        /// Returns the first event whose inclusive range contains location, or null.
        /// </summary>
        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (location >= keyEvents[i].StartTick && location <= keyEvents[i].StartTick + keyEvents[i].Duration)
                {
                    return keyEvents[i];
                }
            }

            return null;
        }

        public override Color GetColor()
        {
            return Color.Purple;
        }

        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.TEXT_PROMPT;
        }

        public override string GetName()
        {
            return "Text Prompt";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            keyEvents.Remove(selected as TextPromptKeyEvent);
        }

        /// <summary>
        /// Latest StartTick on the row, or 0 when the row is empty.
        /// </summary>
        public override int GetFurtherKeyStart()
        {
            int furthestTime = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > furthestTime)
                {
                    furthestTime = keyEvents[i].StartTick;
                }
            }

            return furthestTime;
        }

        /// <summary>
        /// Duplicating does nothing on this row; the list is left unchanged.
        /// </summary>
        internal override void DuplicateSelectedEvent(KeyEvent keyEvent)
        {
        }
    }
}
