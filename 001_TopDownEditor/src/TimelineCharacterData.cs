/*
 * Holds one timeline row of character key events, each a span of ticks with start and end
 * positions, a character and an animation. AddEvent and AddCharacter append events, splitting any
 * event that already covers the start tick. GetCharacter turns the event covering a tick into a
 * drawable snapshot, interpolating the position from the event before it. GetSuitablePosition
 * stops at the first later event in list order, so its result assumes the list is sorted by start
 * tick, which is what OrderKeyEventsByTime does.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
        public class TimelineCharacterData : TimelineData
    {
        public List<CharacterKeyEvent> keyEvents = new List<CharacterKeyEvent>();
        /// <summary>
        /// When set, GetCharacter swaps in the character that the cutscene data maps this tag to,
        /// and GetName shows the tag.
        /// </summary>
        public string CharacterTag;

        public TimelineCharacterData()
        {

        }

        public override bool HasNoEvents()
        {
            return this.keyEvents.Count == 0;
        }

        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                yield return keyEvents[i];
            }
        }

        /// <summary>
        /// Returns the first event whose span holds the tick, with the end exclusive, or null if
        /// none does.
        /// </summary>
        public KeyEvent GetKeyEventAtTime(int time)
        {
            foreach (var keyFrame in this.keyEvents)
            {
                if (time >= keyFrame.StartTick && time < keyFrame.EndTime)
                {
                    return keyFrame;
                }
            }

            return null;
        }

        internal override void OrderKeyEventsByTime()
        {
            this.keyEvents.Sort((setA, setB) => setA.StartTick.CompareTo(setB.StartTick));
        }

        /// <summary>
        /// If the start tick falls inside an event, that event is cut to end there and the new one
        /// runs at least to the old end. For example, an event from 10 with EndTime 30, added at 18
        /// with duration 5, becomes 8 ticks long and the new one 12.
        /// </summary>
        public override KeyEvent AddEvent(int startTime, int duration)
        {
            // if one exists currently, extend our duration to try and keep it all on the same key
            CharacterKeyEvent existingEvent = CheckForExisting(startTime) as CharacterKeyEvent;
            if (existingEvent != null)
            {
                duration = Math.Max(duration, existingEvent.EndTime - startTime);
                existingEvent.Duration = startTime - existingEvent.StartTick; // adjust our old event so it blends with this one
            }

            // With no events yet, the character starts at the camera midpoint of the game
            // resolution.
            Point position = this.keyEvents.Count > 0 ? GetSuitablePosition(startTime) : TimelineEdit.GetMidPointOfGameResolutionForCamera();

            CharacterKeyEvent newEvent = new CharacterKeyEvent()
            {
                StartTick = startTime,
                Duration = duration,
                StartPosition = position,
                EndPosition = position,
            };

            // A split event passes its data to the new one. Otherwise the new event takes the
            // character and animation of the first event in the list.
            if (existingEvent != null) // if we are adding over an existing event
            {
                newEvent.CopyData(existingEvent);
            }
            else if (keyEvents.Count > 0) // if we arn't over an existing event but do have character events
            {
                newEvent.CharacterID = keyEvents[0].CharacterID;
                newEvent.AnimID = keyEvents[0].AnimID;
            }

            this.keyEvents.Add(newEvent);

            return newEvent;
        }

        /// <summary>
        /// Walks the events in list order, keeping the last end position passed. An event holding
        /// the tick gives the interpolated position, the first event after the tick stops the walk,
        /// and an empty list gives Point.Zero.
        /// </summary>
        private Point GetSuitablePosition(int time)
        {
            // get the closest character which has ended our new time, otherwise take the position of the last one
            Point position = Point.Zero;
            CharacterKeyEvent lastEvent = null;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].IsInTime(time))
                {
                    position = keyEvents[i].InterpolationForTime(time, lastEvent);
                    break;
                }
                else if (keyEvents[i].IsEventAfterTime(time))
                {
                    break;
                }

                position = keyEvents[i].EndPosition;
                lastEvent = keyEvents[i];
            }

            return position;
        }

        /// <summary>
        /// Unlike GetKeyEventAtTime, the end at StartTick + Duration is inclusive, so a tick equal
        /// to an event's end counts as inside it.
        /// </summary>
        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (location >= keyEvents[i].StartTick && location <= (keyEvents[i].StartTick + keyEvents[i].Duration))
                {
                    return keyEvents[i];
                }
            }
            return null;
        }

        public override Color GetColor()
        {
            return Color.PaleGoldenrod;
        }

        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.CHARACTER;
        }

        public override string GetName()
        {
            return !string.IsNullOrEmpty(CharacterTag) ? CharacterTag : "Character";
        }

        /// <summary>
        /// Works like AddEvent, but the character and position are passed in. On a split, the new
        /// duration always becomes the existing event's remaining length, ignoring the duration
        /// given.
        /// </summary>
        internal void AddCharacter(int startTime, int duration, int CharID, Point position)
        {
            // if one exists currently, extend our duration to try and keep it all on the same key
            CharacterKeyEvent existingEvent = CheckForExisting(startTime) as CharacterKeyEvent;
            if (existingEvent != null)
            {
                duration = existingEvent.EndTime - startTime;
                existingEvent.Duration = startTime -  existingEvent.StartTick; // adjust our old event so it blends with this one
            }

            CharacterKeyEvent newEvent = new CharacterKeyEvent()
            {
                StartTick = startTime,
                Duration = duration,

                StartPosition = position,
                EndPosition = position,

                CharacterID = CharID 
            };

            if (existingEvent != null) // if we are adding over an existing event
            {
                newEvent.CopyData(existingEvent);
            }

            this.keyEvents.Add(newEvent);
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            this.keyEvents.Remove(selected as CharacterKeyEvent);
        }

        /// <summary>
        /// Largest StartTick in the row, or 0 when the row is empty.
        /// </summary>
        public override int GetFurtherKeyStart()
        {
            int biggest = 0;
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > biggest)
                {
                    biggest = keyEvents[i].StartTick;
                }
            }

            return biggest;
        }

        /// <summary>
        /// Return a snapshot of how this character should be drawn
        /// </summary>
        internal ScreenshotFrozenCharacter GetCharacter(int time, CutsceneData data)
        {
            // The last event seen that lies before the tick, used as the interpolation source.
            CharacterKeyEvent previousEvent = null;

            for (int i = 0; i < keyEvents.Count; i++)     
            {
                if (keyEvents[i].IsInTime(time))
                {
                    var character = keyEvents[i].GetCharacterToDraw();
                    character.Location.Location = keyEvents[i].InterpolationForTime(time, previousEvent);

                    if (!string.IsNullOrEmpty(CharacterTag)) // if we have a character tag overriding the character lookup
                    {
                        if (data.CharacterTagLookup.ContainsKey(CharacterTag))
                        {
                            Point prevSize = character.Location.Size;
                            character.ChangeCharacter(data.CharacterTagLookup[CharacterTag]);

                            // When the swapped character has a different size, the position moves
                            // by half the difference to keep the centre. For example, going from
                            // 32x48 to 48x64 at (100,200) gives (92,192).
                            if (character.Location.Size != prevSize)
                            {
                                character.Location.Location = new Point(character.Location.Location.X + (prevSize.X / 2) - (character.Location.Size.X / 2), character.Location.Location.Y + (prevSize.Y / 2) - (character.Location.Size.Y / 2));
                            }
                        }
                        else
                        {
                            // A tag the cutscene does not map hides the character, except in
                            // screenshot dev mode, where the event's own character is drawn.
                            if (!GameStatePlayGame.ScreenshotDevMode)
                            {
                                return null;
                            }
                        }
                    }
                    // The animation advances by the ticks since this event's start, not since the
                    // row's start.
                    character.AdjustAnimForTicksElapsed(time - keyEvents[i].StartTick);


                    character.associatedEvent = keyEvents[i];

                    return character;
                }
                else if(keyEvents[i].IsEventBeforeTime(time))
                {
                    previousEvent = keyEvents[i];
                }
            }

            return null;
        }

        internal bool HasCharacterToDraw(int time)
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].IsInTime(time))
                {
                   return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Yields one ID per event, duplicates included.
        /// </summary>
        internal IEnumerable<int> GetCharacterID()
        {
            for (int i = 0; i < keyEvents.Count; i++)
            {
                yield return keyEvents[i].CharacterID;
            }
        }

        internal override void DuplicateSelectedEvent(KeyEvent keyEvent)
        {
        }
    }
}
