/*
 * Holds the screen-effect track of a cutscene timeline: fade keys that carry a start alpha, an end
 * alpha and a CutsceneScreenEffect kind. GetAlpha and GetScreenEffectAtFrame turn the playhead
 * time into an alpha or a ScreenEffect object. Some kinds instead act directly on the game weather
 * on each frame they cover. AddEvent keeps a fade continuous when it splits a key: the old key
 * ends at its current interpolated alpha and the new key starts there.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using TopDownEditor.Weather;

namespace TopDownEditor
{
    public class TimelineScreenEffectData : TimelineData
    {
        public List<ScreenFadeKeyEvent> keyEvents = new List<ScreenFadeKeyEvent>();

        internal override void OrderKeyEventsByTime()
        {
            this.keyEvents.Sort(delegate(ScreenFadeKeyEvent setA, ScreenFadeKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
        }

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            for (int i = 0; i < this.keyEvents.Count; ++i)
            {
                yield return this.keyEvents[i];
            }

            yield break;
        }

        public override KeyEvent AddEvent(int startTime, int duration)
        {
            var existingEvent = CheckForExisting(startTime);

            // Defaults for a key placed in empty time: fully opaque black at both ends.
            float endAlpha = 1.0f;
            float startAlpha = 1.0f;
            CutsceneScreenEffect screenEffect = CutsceneScreenEffect.Black;
            if (existingEvent != null)
            {
                // The cast always succeeds here, because the list holds only ScreenFadeKeyEvent.
                var x = (existingEvent) as ScreenFadeKeyEvent;
                // Order matters: the old end alpha is saved before it is overwritten, and the
                // alpha at startTime is computed while the old key still has its full duration.
                // Example: a fade from 0 to 1, split where it reads 0.4, becomes a key from 0 to
                // 0.4 plus a new key from 0.4 to 1.
                endAlpha = x.EndAlpha;
                x.EndAlpha = x.InterpolationForTime(startTime);
                startAlpha = x.EndAlpha;
                // Same split as the camera track; the new key also takes over the old key's effect
                // kind.
                duration = existingEvent.EndTime - startTime;
                existingEvent.Duration = startTime - existingEvent.StartTick;
                screenEffect = x.screeneffect;
            }

            ScreenFadeKeyEvent newKeyEvent = new ScreenFadeKeyEvent() { StartTick = startTime, Duration = duration, StartAlpha = startAlpha, EndAlpha = endAlpha, screeneffect = screenEffect };

            keyEvents.Add(newKeyEvent);
            return newKeyEvent;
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
            return Color.SlateGray;
        }

        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.SCREEN_EFFECT;
        }

        public override string GetName()
        {
            return "ScreenEffect";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            keyEvents.Remove(selected as ScreenFadeKeyEvent);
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

        internal float GetAlpha(int time)
        {
            // Before any key the result is 0; between keys it is the EndAlpha of the last key that
            // ended, assuming the list is in time order.
            float alpha = 0;
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                if (keyEvents[i].IsInTime(time))
                {
                    return keyEvents[i].InterpolationForTime(time);
                }
                else if (keyEvents[i].IsEventBeforeTime(time))
                {
                    alpha = keyEvents[i].EndAlpha;
                }
                else
                {
                    return alpha;
                }
            }
            return alpha;
        }

        internal ScreenEffect GetScreenEffectAtFrame(int time)
        {
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                if (keyEvents[i].IsInTime(time))
                {
                    // Black, White and any kind not listed return a plain coloured ScreenEffect.
                    // VineHands and SunBeam return their own ScreenEffect subclasses. Each has
                    // Time set to the interpolated alpha.
                    switch (keyEvents[i].screeneffect)
                    {
                        case CutsceneScreenEffect.Black:
                            return new ScreenEffect { Time = keyEvents[i].InterpolationForTime(time), Color = keyEvents[i].GetColor() };
                        case CutsceneScreenEffect.White:
                            return new ScreenEffect { Time = keyEvents[i].InterpolationForTime(time), Color = keyEvents[i].GetColor() };
                        case CutsceneScreenEffect.VineHands:
                            return new ScreenEffectVineHands { Time = keyEvents[i].InterpolationForTime(time) };
                        case CutsceneScreenEffect.SunBeam:
                            return new ScreenEffectSunBeam { Time = keyEvents[i].InterpolationForTime(time) };
                        case CutsceneScreenEffect.InstantStorm:
                            // Applies fixed weather settings on every frame the key covers, then
                            // breaks out of the switch so the loop goes on to later keys.
                            GameStatePlayGame.Weather.SetRain(2, Weather.WeatherSim.SetSpeed.Fast);
                            GameStatePlayGame.Weather.SetWind(2, Weather.WeatherSim.SetSpeed.Fast);
                            GameStatePlayGame.Weather.SetSun(0, Weather.WeatherSim.SetSpeed.Fast);
                            GameStatePlayGame.Weather.SetModifier(0.8f);
                            GameStatePlayGame.Weather.IncreaseScheduleHour(3);
                            break;
                        case CutsceneScreenEffect.LightningFlash:
                            // Fires only on the exact start tick, so a playhead that skips that
                            // tick produces no flash.
                            if(keyEvents[i].StartTick == time)
                            {
                                GameStatePlayGame.Weather.Lightning(1f, 30);
                            }
                            break;
                        default:
                            return new ScreenEffect { Time = keyEvents[i].InterpolationForTime(time), Color = keyEvents[i].GetColor() };
                    }

                }
            }
            // Null means either no key covers the time or the covering keys only act on the
            // weather.
            return null;
        }
    }
}
