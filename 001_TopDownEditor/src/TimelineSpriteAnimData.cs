/*
 * Holds a prop track of a cutscene timeline: sprite keys with positions, layers, frames and
 * optional tags. On each frame, UpdateCombatCharacter uses the key under the playhead to decide
 * whether a Jabberwock combat character replaces the plain sprite. That decision lives in
 * combatCharacter and combatCharacterTag, which HasCharacterToDraw, AddIdraws and GetSprite all
 * read, so UpdateCombatCharacter should run first. Otherwise, GetSprite builds a
 * PlaceableAnimatedObject from the covering key. AddEvent and AddCharacter append keys and split
 * any key that covers the start time.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class TimelineSpriteAnimData : TimelineData
    {
        public List<SpriteAnimKeyEvent> keyEvents = new List<SpriteAnimKeyEvent>();
        /// <summary>
        /// Non-null only while a key tagged Jabberwock or JabberwockRear covers the current time.
        /// </summary>
        private Combat.Character combatCharacter = null;
        /// <summary>
        /// Tag of the key that created combatCharacter; a null value here is what triggers creating
        /// a new instance.
        /// </summary>
        private String combatCharacterTag = null;

        internal SpriteAnimKeyEvent KeyEventAtCurrentTime(int time)
        {
            // Returns the first covering key in list order; overlapping keys later in the list are
            // never reached.
            foreach (SpriteAnimKeyEvent key in this.keyEvents)
            {
                if (key.IsInTime(time))
                {
                    return key;
                }
            }

            return null;
        }


        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            for (int i = 0; i < this.keyEvents.Count; ++i)
            {
                yield return this.keyEvents[i];
            }

            yield break;
        }


        internal override void OrderKeyEventsByTime()
        {
            this.keyEvents.Sort(delegate(SpriteAnimKeyEvent setA, SpriteAnimKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
        }

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        public override KeyEvent AddEvent(int startTime, int duration)
        {
            var existingEvent = CheckForExisting(startTime) as SpriteAnimKeyEvent;

            if (existingEvent != null)
            {
                // Unlike the camera track, the new key keeps the requested duration when that is
                // longer than what remains of the covering key. Example: a key running 10 to 30,
                // split at 25 with duration 20, gives a new key of 20 running to 45, while the old
                // key is trimmed to 15.
                duration = Math.Max(duration, existingEvent.EndTime - startTime);
                existingEvent.Duration = startTime - existingEvent.StartTick;
            }

            // The layer comes from the covering key, else from the first key in the list, else 0.
            var layer = 0;
            if (existingEvent != null)
            {
                layer = existingEvent.Layer;
            }
            else if (keyEvents.Count > 0)
            {
                layer = keyEvents[0].Layer;
            }

            var position = keyEvents.Count > 0 ? this.GetSuitablePosition(startTime) : MonoProtoFramework.BaseGame.camera.MidPoint.ToPoint();

            // The covering key, or null, goes to the constructor; the initializer then overrides
            // timing, both positions and layer, so the new key starts stationary.
            SpriteAnimKeyEvent newKeyEvent = new SpriteAnimKeyEvent(existingEvent) { StartTick = startTime, Duration = duration, StartPosition = position, EndPosition = position, Layer = layer };

            keyEvents.Add(newKeyEvent);
            return newKeyEvent;
        }




        private Point GetSuitablePosition(int time)
        {
            // Unlike GetCameraPosition, the fallback is Point.Zero, so a time before every key
            // gives the origin.
            Point startPoint = Point.Zero;

            SpriteAnimKeyEvent previousKey = null;

            for (int i = 0; i < keyEvents.Count; ++i)
            {
                if (keyEvents[i].IsInTime(time))
                {
                    startPoint = keyEvents[i].InterpolationForTime(time, previousKey);
                    break;
                }
                else if (keyEvents[i].IsEventAfterTime(time))
                {
                    break;
                }
                else
                {
                    // Any key that neither covers time nor lies after it counts as finished: its
                    // EndPosition becomes the fallback, and it becomes the previous key for
                    // interpolation.
                    startPoint = keyEvents[i].EndPosition;
                    previousKey = keyEvents[i];
                }
            }
            return startPoint;
        }

        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; ++i)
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
            return Color.PaleGoldenrod;
        }

        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.PROP;
        }

        public override string GetName()
        {
            return "Prop";
        }

        internal void AddCharacter(int startTime, int duration, int CharID, Point position)
        {
            var existingEvent = CheckForExisting(startTime) as SpriteAnimKeyEvent;

            if (existingEvent != null)
            {
                // Always takes the remainder of the covering key, without AddEvent's Math.Max; it
                // also does not set Layer or return the new key.
                duration = existingEvent.EndTime - startTime;
                existingEvent.Duration = startTime - existingEvent.StartTick;
            }

            SpriteAnimKeyEvent newKeyEvent = new SpriteAnimKeyEvent(existingEvent) { StartTick = startTime, Duration = duration, StartPosition = position, EndPosition = position, StartSpriteID = CharID };

            keyEvents.Add(newKeyEvent);
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            keyEvents.Remove(selected as SpriteAnimKeyEvent);
        }

        public override int GetFurtherKeyStart()
        {
            int furthest = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > furthest)
                    furthest = keyEvents[i].StartTick;
            }

            return furthest;
        }

        internal void UpdateCombatCharacter(int time)
        {
            var foundChar = false;
            KeyEvent keyEvent = null;
            var currentKey = this.KeyEventAtCurrentTime(time);
            if (currentKey?.IsInTime(time) == true)
            {
                // A combat Jabberwock is created the first time either tag is seen. Later frames
                // reuse it while such a tag stays current, including a switch between the two
                // tags.
                if (currentKey.AnimTag == "Jabberwock" || currentKey.AnimTag == "JabberwockRear")
                {
                    if (combatCharacterTag == null)
                    {
                        combatCharacter = new TopDownEditor.Combat.Jabberwock(null, CharacterNode.Locations.None);
                        combatCharacterTag = currentKey.AnimTag;
                    }

                    keyEvent = currentKey;
                    foundChar = true;
                }

                if (currentKey.AnimTag == "JabberwockRear")
                {
                    // Runs on every frame under JabberwockRear, so the move is set and started
                    // again each time.
                    combatCharacter.SetMove(TopDownEditor.Combat.CombatData.GetMoveData(CombatEntityType.Jabberwocky, CombatMoves.S));
                    combatCharacter.DoMove();
                }
            }

            if (!foundChar)
            {
                // Any frame without a covering Jabberwock key drops the character, so the next
                // such key creates a fresh instance.
                combatCharacter = null;
                combatCharacterTag = null;
            }

            // The character is placed at the covering key's start position, not at an interpolated
            // one.
            combatCharacter?.UpdateCutscenePosition(keyEvent.GetStartPosition().ToVector2());
            combatCharacter?.BaseUpdate();
        }

        internal bool HasCharacterToDraw(int time)
        {
            if (combatCharacter != null)
            {
                // While a combat character is active, the plain sprite path is off, just as
                // GetSprite returns null in that case.
                return false;
            }
            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].IsInTime(time))
                {
                    return true;
                }
            }

            return false;
        }

        internal IEnumerable<int> GetCharacterID()
        {
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                // One ID per key, in list order, duplicates included.
                yield return keyEvents[i].StartSpriteID;
            }
            yield break;
        }

        internal void AddIdraws(List<IDraw> idraws)
        {
            if (combatCharacter != null)
            {
                idraws.Add(combatCharacter);
                combatCharacter.AdditionalDrawObjects(idraws);
            }
        }

        internal PlaceableAnimatedObject GetSprite(int time, Dictionary<string, int> PropTagLookup)
        {
            // A new object is built on every call; nothing is kept between frames.
            var animatedObject = new PlaceableAnimatedObject();
            KeyEvent prev = null;
            if (combatCharacter == null)
            {
                for (int i = 0; i < keyEvents.Count; i++)
                {
                    // Tested before the covering check, so prev ends as the last key in list order
                    // that ended before time.
                    if (keyEvents[i].IsEventBeforeTime(time))
                    {
                        prev = keyEvents[i];
                    }

                    if (keyEvents[i].IsInTime(time))
                    {
                        animatedObject.SetNewSprite(keyEvents[i].GetSprite(time));
                        // Once the key has reached its end, frame rate, frames and sprite index
                        // are not copied from it.
                        if (!keyEvents[i].HasReachedEnd(time))
                        {
                            animatedObject.AnimSpeed = keyEvents[i].Framerate;
                            animatedObject.Frames = keyEvents[i].Frames;
                            animatedObject.SpriteIdx = keyEvents[i].StartSpriteID;
                        }

                        animatedObject.IsExpanded = keyEvents[i].Expanded;
                        animatedObject.drawLayer = (DrawLayer)keyEvents[i].Layer;
                        animatedObject.UpdateLocation(keyEvents[i].InterpolationForTime(time, prev));
                        // The size is twice the source rectangle of the sprite at SpriteIdx, taken
                        // from the expanded or the normal sprite table according to the key's
                        // Expanded flag.
                        animatedObject.UpdateSize(keyEvents[i].Expanded ? MonoProtoFramework.BaseGame.allSprites.expandedSprites[animatedObject.SpriteIdx].sourcerect.Width * 2 : MonoProtoFramework.BaseGame.allSprites.sprites[animatedObject.SpriteIdx].sourcerect.Width * 2, keyEvents[i].Expanded ? MonoProtoFramework.BaseGame.allSprites.expandedSprites[animatedObject.SpriteIdx].sourcerect.Height * 2 : MonoProtoFramework.BaseGame.allSprites.sprites[animatedObject.SpriteIdx].sourcerect.Height * 2);
                        animatedObject.GetMaxHeight();

                        // A tag found in PropTagLookup swaps the sprite after sizing, so the size
                        // still comes from SpriteIdx.
                        if (keyEvents[i].AnimTag != null && PropTagLookup.ContainsKey(keyEvents[i].AnimTag))
                        {
                            animatedObject.SetNewSprite(PropTagLookup[keyEvents[i].AnimTag]);
                        }

                        // -1 means no cutoff.
                        if (keyEvents[i].HeightCutoff != -1)
                        {
                            animatedObject.SetHeightCutoff(keyEvents[i].HeightCutoff);
                        }

                        return animatedObject;
                    }
                }
            }

            return null;
        }
    }
}
