/*
 * Defines the key events that sit on cutscene timeline rows: a shared base with a start tick and
 * duration, timing tests, scaling and easing, and one subclass each for dialogue text, camera
 * moves, weather, screen fades, characters, sprite animation, music, sound effects and particles.
 * The editor writes positions and the character or sprite through the virtual Set and Get methods,
 * so each subclass keeps only the fields it needs. During playback a caller passes the current
 * tick to InterpolationForTime or Update. Camera and character events also receive the previous
 * event on their row and cache it, which lets a start follow on from the prior event's end. Camera
 * and SFX events keep the last tick they saw, so a first-frame action fires once even if Update
 * runs twice on that tick.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    /// <summary>
    /// Base for every timeline event. Times are in ticks, and an event covers StartTick through
    /// StartTick + Duration inclusive, so StartTick 10 with Duration 5 is active on ticks 10 to 15.
    /// </summary>
    public abstract class KeyEvent
    {
        public int StartTick;
        public int Duration;
        /// <summary>
        /// When set, camera, character and sprite events take their start position from the
        /// previous event's end instead of their own start.
        /// </summary>
        public bool OverrideStartToPrevEnd;

        public int EndTime
        {
            get
            {
                return StartTick + Duration;
            }
        }

        /// <summary>
        /// Default no-op setters and getters let the editor treat every row alike; subclasses
        /// without a character or position keep them, and the getters then return white, an empty
        /// string or Point.Zero.
        /// </summary>
        internal virtual void SetCharacter(int v) { }
        internal virtual void SetStartPosition(Point currentPositionToSet) { }
        internal virtual void SetEndPosition(Point currentPositionToSet) { }
        internal virtual Color GetEventColor()
        {
            return Color.White;
        }

        internal virtual string GetCharacter()
        {
            return "";
        }

        internal virtual Point GetStartPosition()
        {
            return Point.Zero;
        }

        internal virtual Point GetEndPosition()
        {
            return Point.Zero;
        }

        internal bool IsInTime(int time)
        {
            return time >= StartTick && time <= StartTick + Duration;
        }

        internal bool IsStartTime(int time)
        {
            return time == StartTick;
        }

        /// <summary>
        /// Both of these compare only the end tick: before means the event ended earlier than time
        /// and after means it ends later, so an event ending exactly at time is neither.
        /// </summary>
        internal bool IsEventBeforeTime(int time)
        {
            return (StartTick + Duration) < time;
        }

        internal bool IsEventAfterTime(int time)
        {
            return (StartTick + Duration) > time;
        }

        /// <summary>
        /// Rescales timing by a percentage with truncation: at 50, StartTick 30 becomes 15 and
        /// Duration 7 becomes 3.
        /// </summary>
        internal void Scale(int percentScale)
        {
            StartTick = (int)(StartTick * percentScale / 100.0f);
            Duration = (int)(Duration * percentScale / 100.0f);
        }

        internal bool IsLastFrame(int playingTime)
        {
            return (StartTick + Duration) == playingTime;
        }

        internal bool IsFirstFrame(int playingTime)
        {
            return StartTick == playingTime;
        }

        /// <summary>
        /// Smooth and the default linear blend work on the whole vector, while the four ease modes
        /// hand each axis to the float overload, which recomputes the same clamped fraction.
        /// </summary>
        protected Point InterpolateF(Point start, Point end, float time, CutsceneData.Interpolates interpolate)
        {
            // Fraction of the event elapsed, clamped to 0..1 so ticks before or after the event
            // hold the start or end value; time is a float, so this is not integer division.
            float delta = MathHelper.Clamp((time - this.StartTick) / this.Duration, 0.0f, 1.0f);
            switch (interpolate)
            {
                case CutsceneData.Interpolates.Smooth:
                    {
                        return Vector2.SmoothStep(start.ToVector2(), end.ToVector2(), delta).ToPoint();
                    }
                case CutsceneData.Interpolates.EaseIn:
                case CutsceneData.Interpolates.EaseOut:
                case CutsceneData.Interpolates.CubicEaseIn:
                case CutsceneData.Interpolates.CubicEaseOut:
                    {
                        return new Vector2(InterpolateF(start.X, end.X, time, interpolate), InterpolateF(start.Y, end.Y, time, interpolate)).ToPoint();
                    }
                default:
                    return Vector2.Lerp(start.ToVector2(), end.ToVector2(), delta).ToPoint();
            }
        }

        protected float InterpolateF(float start, float end, float time, CutsceneData.Interpolates interpolate)
        {
            float delta = MathHelper.Clamp((time - this.StartTick) / this.Duration, 0.0f, 1.0f);
            switch (interpolate)
            {
                case CutsceneData.Interpolates.Smooth:
                    {
                        return MathHelper.SmoothStep(start, end, delta);
                    }
                // EaseIn uses the first half of the smoothstep curve: delta 0 to 1 maps to amount
                // 0 to 0.5 on a 0..2 step, giving 0 to 1 with a slow start; at delta 0.5 the
                // fraction is 0.3125.
                case CutsceneData.Interpolates.EaseIn:
                    {
                        return MathHelper.Lerp(start, end, MathHelper.SmoothStep(0, 2, delta / 2));
                    }
                // EaseOut uses the second half: amount runs 0.5 to 1 on a -1..1 step, again giving
                // 0 to 1 but slowing at the end; at delta 0.5 the fraction is 0.6875.
                case CutsceneData.Interpolates.EaseOut:
                    {
                        return MathHelper.Lerp(start, end, MathHelper.SmoothStep(-1, 1, (delta / 2) + 0.5f));
                    }
                // Penner form is (time, begin, change, duration), and duration 1.0 matches the
                // normalized delta.
                case CutsceneData.Interpolates.CubicEaseIn:
                    {
                        return (float)PennerDoubleAnimation.CubicEaseIn(delta, start, (end - start), 1.0);
                    }
                case CutsceneData.Interpolates.CubicEaseOut:
                    {
                        return (float)PennerDoubleAnimation.CubicEaseOut(delta, start, (end - start), 1.0);
                    }
                default:
                    return MathHelper.Lerp(start, end, delta);
            }
        }

        /// <summary>
        /// Editor nudges: the start never goes below tick 0 and the duration never below 1 tick.
        /// </summary>
        internal void AdjustStart(int delta)
        {
            this.StartTick = Math.Max(0, this.StartTick + delta);
        }

        internal void AdjustDuration(int delta)
        {
            this.Duration = Math.Max(1, this.Duration + delta);
        }
    }

    /// <summary>
    /// Prompt event whose character name comes from CharacterManager.Characters, indexed by
    /// CharacterID.
    /// </summary>
    public class TextPromptKeyEvent : KeyEvent
    {
        public string TextKey;
        public int CharacterID;

        public TextPromptKeyEvent() { }

        internal override void SetCharacter(int v)
        {
            this.CharacterID = v;
        }

        internal override string GetCharacter()
        {
            return CharacterManager.Characters[this.CharacterID].Name;
        }
    }


    /// <summary>
    /// XmlInclude lets XmlSerializer write and read SpecialKeyEvent instances stored where a
    /// TextDynamicKeyEvent is expected.
    /// </summary>
    [XmlInclude(typeof(SpecialKeyEvent))]
    public class TextDynamicKeyEvent : KeyEvent
    {
        public string TextKey = "";
        public Point OnscreenPosition;
        public bool PauseOnText = true;
        public bool PauseOnTextDoNotSkipForward;
        public bool JoinDialogueBoxToNext;
        public int CharacterID;
        public string OverrideCharacter;
        /// <summary>
        /// Not public, so XmlSerializer skips it; it only caches the resolved line for GetText.
        /// </summary>
        string Text;

        /// <summary>
        /// Resolves the text once and caches it. The sim is passed only when CharacterID is found
        /// among permanent sims, otherwise null. RefreshText clears the cache to force a new
        /// lookup.
        /// </summary>
        internal string GetText()
        {
            if (this.Text == null)
            {
                ScriptSimBase simIfRequireSpecifics = null;
                if (SimManager.PermanentSimLookup.ContainsKey(this.CharacterID))
                {
                    simIfRequireSpecifics = SimManager.PermanentSimLookup[this.CharacterID];
                }
                this.Text = TextManager.GiveMeTextFromSingleLineGroup(this.TextKey, simIfRequireSpecifics);
            }
            return this.Text;
        }

        internal override void SetCharacter(int v)
        {
            this.CharacterID = v;
        }

        internal void RefreshText()
        {
            this.Text = null;
            this.GetText();
        }

        /// <summary>
        /// Returns the name of the permanent sim with this ID, or null when there is none.
        /// </summary>
        internal override string GetCharacter()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(this.CharacterID))
                return SimManager.PermanentSimLookup[this.CharacterID].Name;
            else
                return null;
        }

        /// <summary>
        /// Searches permanent sims, then temporary sims, for the first one with this ID. A match
        /// that is not a ScriptSim_NPC yields null rather than continuing the search.
        /// </summary>
        public ScriptSim_NPC GetSim()
        {
            var simString = this.GetCharacter();
            foreach (var item in SimManager.PermanentSims)
            {
                if (item.UniqueID == this.CharacterID)
                    return item as ScriptSim_NPC;
            }
            foreach (var item in SimManager.TemporarySims)
            {
                if (item.UniqueID == this.CharacterID)
                    return item as ScriptSim_NPC;
            }
            return null;
        }

        internal override void SetStartPosition(Point currentPositionToSet)
        {
            this.OnscreenPosition = currentPositionToSet;
        }

        internal override Point GetStartPosition()
        {
            return this.OnscreenPosition;
        }

        /// <summary>
        /// Base text is drawn unless the player has dismissed it.
        /// </summary>
        internal virtual bool ShouldDrawText(bool playerDismissed)
        {
            return !playerDismissed;
        }
    }

    /// <summary>
    /// Marker event that carries text data but never draws it; its event color is pink.
    /// </summary>
    public class SpecialKeyEvent : TextDynamicKeyEvent
    {
        internal override bool ShouldDrawText(bool playerDismissed)
        {
            return false;
        }

        internal override Color GetEventColor()
        {
            return Color.Pink;
        }
    }

    /// <summary>
    /// Camera move between two points with easing, Smooth by default, and an optional shake on its
    /// first tick.
    /// </summary>
    public class CameraKeyEvent : KeyEvent
    {
        public Point StartPosition;
        public Point EndPosition;
        public int Shake;
        public CutsceneData.Interpolates Interpolate = CutsceneData.Interpolates.Smooth;
        public bool OverrideEndToDefault;
        public bool OverrideStartToDefault;

        /// <summary>
        /// Set on each InterpolationForTime call and read by GetStartPosition for
        /// OverrideStartToPrevEnd.
        /// </summary>
        CameraKeyEvent previousEvent;
        /// <summary>
        /// Last tick passed to Update; it starts at -1 so the first call never matches.
        /// </summary>
        int lastKnownTime = -1;

        internal override void SetStartPosition(Point currentPositionToSet)
        {
            this.StartPosition = currentPositionToSet;
        }

        internal override void SetEndPosition(Point currentPositionToSet)
        {
            this.EndPosition = currentPositionToSet;
        }

        /// <summary>
        /// Start precedence: the previous event's end when flagged and a previous event is cached,
        /// then the last camera position outside cutscenes, then the stored StartPosition.
        /// </summary>
        internal override Point GetStartPosition()
        {
            if (OverrideStartToPrevEnd && previousEvent != null)
            {
                return previousEvent.GetEndPosition();
            }
            else if (OverrideStartToDefault)
            {
                return GameStatePlayGame.player.cameraAdjust.LastNonCutsceneCameraPosition.ToPoint();
            }
            else
            {
                return this.StartPosition;
            }
        }

        internal override Point GetEndPosition()
        {
            bool isLocked = false;
            if (OverrideEndToDefault)
            {
                // With OverrideEndToDefault, the end is the player's camera target clamped by the
                // player's lock mask; the locked flag it reports is not used here.
                return GameStatePlayGame.player.LockVectorInLockMask(GameStatePlayGame.player.MovementComp.GetCameraTargetPosition().ToVector2(), ref isLocked).ToPoint();
            }
            else
            {
                return this.EndPosition;
            }
        }

        /// <summary>
        /// Caches previousEvent before resolving positions so a chained start follows the event
        /// before it; a null previous event disables the chain.
        /// </summary>
        internal Point InterpolationForTime(int time, CameraKeyEvent previousEvent)
        {
            this.previousEvent = previousEvent;
            return this.InterpolateF(this.GetStartPosition(), this.GetEndPosition(), time, this.Interpolate);
        }

        /// <summary>
        /// Shakes once when playback reaches StartTick. Repeated calls on the same tick are
        /// ignored, but returning to StartTick from another tick shakes again.
        /// </summary>
        internal void Update(int time)
        {
            if (IsFirstFrame(time) && lastKnownTime != time)
            {
                BaseGame.camera.Shake(this.Shake);
            }
            lastKnownTime = time;
        }
    }

    /// <summary>
    /// Weather levels are whole-number percents, scaled by 0.01 when applied, so Rain 75 becomes
    /// 0.75.
    /// </summary>
    public class WeatherKeyEvent : KeyEvent
    {
        public bool Snap;
        public bool RevertToDefaultOnEnd;
        public int Rain;
        public int Snow;
        public int Sun;
        public int Overcast;
        public int Fog;
        public int Wind;

        /// <summary>
        /// Weather has no position, so the position overrides do nothing and return Point.Zero.
        /// </summary>
        internal override void SetStartPosition(Point currentPositionToSet)
        {
            
        }

        internal override void SetEndPosition(Point currentPositionToSet)
        {
           
        }

        internal override Point GetStartPosition()
        {
            return Point.Zero;
        }

        internal override Point GetEndPosition()
        {
            return Point.Zero;
        }

        /// <summary>
        /// Keeps the same call shape as other events but always returns Point.Zero.
        /// </summary>
        internal Point InterpolationForTime(int time, CameraKeyEvent previousEvent)
        {
            return Point.Zero;
        }

        internal void Update(int time)
        {
            // On the last tick the weather goes back to default when RevertToDefaultOnEnd is set;
            // otherwise this event's values are applied as on any other tick.
            if (IsLastFrame(time) && RevertToDefaultOnEnd)
            {
                GameStatePlayGame.Weather.SnapToDefault();
            }
            else
            {
                GameStatePlayGame.Weather.LockWeather(Rain * 0.01f, Snow * 0.01f, Wind * 0.01f, Fog * 0.01f, Sun * 0.01f, Overcast * 0.01f, Snap, IsFirstFrame(time));
            }
        }
    }

    /// <summary>
    /// Full-screen fade whose alpha eases from StartAlpha to EndAlpha using mode.
    /// </summary>
    public class ScreenFadeKeyEvent : KeyEvent
    {
        public CutsceneScreenEffect screeneffect = CutsceneScreenEffect.White;
        public float StartAlpha;
        public float EndAlpha;
        public CutsceneData.Interpolates mode;

        /// <summary>
        /// These take a float alpha, so they overload rather than override the Point setters on
        /// KeyEvent.
        /// </summary>
        internal void SetStartPosition(float currentAlpha)
        {
            this.StartAlpha = currentAlpha;
        }

        internal void SetEndPosition(float currentAlpha)
        {
            this.EndAlpha = currentAlpha;
        }

        internal float InterpolationForTime(int time)
        {
            var delta = (float)(time - this.StartTick) / this.Duration;

            return this.InterpolateF(this.StartAlpha, this.EndAlpha, time, this.mode);
        }

        /// <summary>
        /// Black gives black; White and any other effect give white.
        /// </summary>
        internal Color GetColor()
        {
            switch (screeneffect)
            {
                case CutsceneScreenEffect.Black:
                    return Color.Black;
                case CutsceneScreenEffect.White:
                    return Color.White;
                default:
                    return Color.White;
            }
        }
    }

    /// <summary>
    /// Character placement on a layer, moving linearly between two points and optionally playing an
    /// animation.
    /// </summary>
    public class CharacterKeyEvent : KeyEvent
    {
        CharacterKeyEvent previousEvent;
        public int Layer = 1;
        public Point StartPosition;
        public Point EndPosition;
        public int CharacterID;
        public int AnimID;
        public bool PlayAnim;
        public bool LoopAnim;
        public bool StartFromLastWorldPos;
        public bool EndAtLastWorldPos;
        public bool SetPlayerEntityPosition;

        internal override void SetCharacter(int v)
        {
            this.CharacterID = v;
        }

        internal override string GetCharacter()
        {
            return CharacterManager.Characters[this.CharacterID].Name;
        }

        internal override void SetStartPosition(Point currentPositionToSet)
        {
            this.StartPosition = currentPositionToSet;
        }

        internal override void SetEndPosition(Point currentPositionToSet)
        {
            this.EndPosition = currentPositionToSet;
        }

        /// <summary>
        /// Live world position: ID 28 is read from the player's movement component, and other IDs
        /// from the first active sim with a matching UniqueID. If none is found, the stored
        /// StartPosition is used.
        /// </summary>
        internal Point CharacterWorldPosition()
        {
            if (this.CharacterID == 28)
                return GameStatePlayGame.player.MovementComp.Position.ToPoint();
            else
            {
                foreach (var item in SimManager.GetAllActiveSims())
                {
                    if (item.UniqueID == this.CharacterID)
                        return item.moveComp.Location.Center;
                }
            }
            return StartPosition;
        }

        /// <summary>
        /// Start precedence: the previous event's end when flagged and cached, then the live world
        /// position, then StartPosition.
        /// </summary>
        internal override Point GetStartPosition()
        {
            if (OverrideStartToPrevEnd && previousEvent != null)
            {
                return previousEvent.GetEndPosition();
            }
            else if (StartFromLastWorldPos)
            {
                return CharacterWorldPosition();
            }
            else
            {
                return this.StartPosition;
            }
        }

        internal override Point GetEndPosition()
        {
            if (EndAtLastWorldPos)
            {
                return CharacterWorldPosition();
            }
            else
            {
                return this.EndPosition;
            }
        }

        /// <summary>
        /// Always linear, ignoring any easing mode, and unlike InterpolateF the fraction is not
        /// clamped. With start (0,0), end (100,50), StartTick 10, Duration 40 and time 20, the
        /// fraction is 0.25, giving (25,12) after truncating 12.5.
        /// </summary>
        internal Point InterpolationForTime(int time, CharacterKeyEvent previousEvent)
        {
            this.previousEvent = previousEvent;
            var xPos = this.GetStartPosition().X + (int)((this.GetEndPosition().X - this.GetStartPosition().X) * ((float)(time - this.StartTick) / this.Duration));
            var yPos = this.GetStartPosition().Y + (int)((this.GetEndPosition().Y - this.GetStartPosition().Y) * ((float)(time - this.StartTick) / this.Duration));

            // Side effect: with SetPlayerEntityPosition, the player is moved to the interpolated
            // point on every call.
            if (this.SetPlayerEntityPosition)
            {
                GameStatePlayGame.player.MovementComp.SetPosition(new Point(xPos, yPos), true);
            }
            
            return new Point(xPos, yPos);
        }

        internal ScreenshotFrozenCharacter GetCharacterToDraw()
        {
            // The draw rectangle is twice the character's base size, and AnimID is cast to
            // AnimationState.
            var toReturn = new ScreenshotFrozenCharacter((AnimationState)this.AnimID, GetCharacter(), new Rectangle(Point.Zero, CharacterManager.GetCharacter(this.GetCharacter()).GetSize() * new Point(2)));
            toReturn.Layer = Layer;
            toReturn.Setup();
            toReturn.SetAnimState((AnimationState)this.AnimID);
            return toReturn;
        }

        /// <summary>
        /// Copies identity and animation settings only; positions, timing, layer and the position
        /// flags stay as they are.
        /// </summary>
        internal void CopyData(CharacterKeyEvent existing)
        {
            this.CharacterID = existing.CharacterID;
            this.AnimID = existing.AnimID;
            this.LoopAnim = existing.LoopAnim;
            this.PlayAnim = existing.PlayAnim;
        }
    }

    /// <summary>
    /// Sprite sequence that moves between two points while stepping through consecutive sprite IDs.
    /// </summary>
    public class SpriteAnimKeyEvent : KeyEvent
    {
        public CutsceneData.Interpolates Interpolate;
        public Point StartPosition;
        public Point EndPosition;
        public int StartSpriteID;
        public int Frames;
        public int Framerate;
        public bool HoldLastFrame;
        public bool Expanded;
        public int HeightCutoff = -1;
        public int Layer;
        public string AnimTag;
        public SpriteAnimKeyEvent() { }

        /// <summary>
        /// Copy constructor; a null source leaves all fields at their defaults.
        /// </summary>
        public SpriteAnimKeyEvent(SpriteAnimKeyEvent existing)
        {
            if (existing != null)
                CopyData(existing);
        }

        /// <summary>
        /// The character slot holds the first sprite ID, and its string form is what GetCharacter
        /// returns.
        /// </summary>
        internal override void SetCharacter(int v)
        {
            StartSpriteID = v;
        }

        internal override string GetCharacter()
        {
            return StartSpriteID.ToString();
        }

        internal override void SetStartPosition(Point currentPositionToSet)
        {
            this.StartPosition = currentPositionToSet;
        }

        internal override void SetEndPosition(Point currentPositionToSet)
        {
            this.EndPosition = currentPositionToSet;
        }

        internal override Point GetStartPosition()
        {
            return StartPosition;
        }
        internal override Point GetEndPosition()
        {
            return EndPosition;
        }

        /// <summary>
        /// The start follows on from the previous event's EndPosition only when that event is also
        /// a sprite animation and OverrideStartToPrevEnd is set.
        /// </summary>
        internal Point InterpolationForTime(int time, KeyEvent keyEvent)
        {
            SpriteAnimKeyEvent prevCastKeyEvent = null;
            if (keyEvent is SpriteAnimKeyEvent)
            {
                prevCastKeyEvent = ((SpriteAnimKeyEvent)keyEvent);
            }
            var startUse = this.OverrideStartToPrevEnd && prevCastKeyEvent != null ? prevCastKeyEvent.EndPosition : this.StartPosition;

            return this.InterpolateF(startUse, EndPosition, time, this.Interpolate);
        }

        /// <summary>
        /// Copies positions and frame settings; timing, Interpolate, HeightCutoff and AnimTag are
        /// not copied.
        /// </summary>
        internal void CopyData(SpriteAnimKeyEvent existing)
        {
            this.StartPosition = existing.StartPosition;
            this.EndPosition = existing.EndPosition;
            this.StartSpriteID = existing.StartSpriteID;
            this.Frames = existing.Frames;
            this.Framerate = existing.Framerate;
            this.HoldLastFrame = existing.HoldLastFrame;
            this.Expanded = existing.Expanded;
            this.Layer = existing.Layer;
        }

        /// <summary>
        /// Framerate is ticks per frame. A zero Framerate counts as ended at once. Otherwise only a
        /// held animation ends, when its frame index reaches Frames: StartTick 100, Framerate 5 and
        /// Frames 4 end from tick 120. A looping one never ends.
        /// </summary>
        internal bool HasReachedEnd(int time)
        {
            if (Framerate == 0)
                return true;
            if (this.Frames > 0)
            {
                var frame = (time - this.StartTick) / this.Framerate;
                if (this.HoldLastFrame && frame >= this.Frames)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With StartSpriteID 40, Frames 4, Framerate 5 and StartTick 100, tick 125 gives index 5,
        /// so sprite 41 when looping and 43 when holding. A zero Framerate, or Frames of 0 or less,
        /// returns StartSpriteID.
        /// </summary>
        internal int GetSprite(int time)
        {
            int startValue = this.StartSpriteID;
            if (Framerate == 0)
                return startValue;
            if (this.Frames > 0)
            {
                var i = (time - this.StartTick) / this.Framerate;
                // Looping wraps the index; Frames 4 at index 5 gives 1. Holding stops at index
                // Frames minus 1, the last zero-based frame.
                if (!this.HoldLastFrame)
                {
                    if (i >= this.Frames)
                        i = i % this.Frames;
                }
                else
                {
                    if (i >= this.Frames)
                        i = this.Frames - 1;
                }
                startValue += i;
            }
            return startValue;
        }
    }

    /// <summary>
    /// Music event that carries only the key of the track.
    /// </summary>
    public class MusicKeyEvent : KeyEvent
    {
        public string MusicKey;
    }

    /// <summary>
    /// Sound effect that plays on its first tick, or loops over its whole range, with optional
    /// fades.
    /// </summary>
    public class SFXKeyEvent : KeyEvent
    {
        public string SFXKey = "";
        /// <summary>
        /// Fade lengths are multiplied by 60 to get ticks, so FadeIn 2 ramps over 120 ticks.
        /// </summary>
        public int FadeIn = 0;
        public int FadeOut = 0;
        public bool Loop = false;

        /// <summary>
        /// Current instance; a looping sound clears it when playback leaves the range.
        /// </summary>
        SoundEffectInstance instance;
        int lastKnownTime = -1;

        internal void Update(int time)
        {
            // A looping sound starts whenever the tick is inside the range and no instance exists.
            // A one-shot starts only on its first tick, once per tick.
            if (this.Loop)
            {
                if (instance == null && IsInTime(time))
                {
                    Play();
                }
            }
            else
            {
                if (IsFirstFrame(time) && lastKnownTime != time)
                {
                    Play();
                }
            }

            if (instance != null)
            {
                // Leaving the range stops a looping sound, while a one-shot keeps its instance and
                // goes on getting volume updates past the end.
                if (Loop && !IsInTime(time))
                {
                    instance.Stop();
                    instance = null;
                }
                else
                {
                    float volume = 1.0f;
                    float factor = 1.0f;
                    if (FadeIn > 0)
                    {
                        // Volume is the fade-in fraction times the fade-out factor. StartTick 0,
                        // FadeIn 2 and time 60 give 0.5; with EndTime 300, FadeOut 1 and time 270
                        // the factor is 0.5, for 0.25 in all. After EndTime the fade-out factor
                        // clamps to 0.
                        volume = MathHelper.Clamp((time - this.StartTick) / (FadeIn * 60.0f), 0.0f, 1.0f);
                    }
                    if (FadeOut > 0)
                    {
                        factor = MathHelper.Clamp((this.EndTime - time) / (FadeOut * 60.0f), 0.0f, 1.0f);
                    }
                    instance.Volume = volume * factor;
                }
            }

            lastKnownTime = time;
        }

        /// <summary>
        /// Stops the old instance if it is still playing before replacing it, so the same event
        /// does not stack playing copies.
        /// </summary>
        private void Play()
        {
            if (instance?.State == SoundState.Playing)
            {
                instance.Stop();
            }

            if (Loop)
            {
                instance = SoundManager.PlayLoopingSound(SFXKey);
            }
            else
            {
                instance = SoundManager.PlaySound(SFXKey);
            }
        }
    }

    /// <summary>
    /// Particle event that holds only the ID of a particle system.
    /// </summary>
    public class ParticleKeyEvent : KeyEvent
    {
        public int ParticleSystemID;

    }
}
