using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{   
    /// <summary>
    /// A level exit is a rectangle at Location plus a separate StartPoint marker that can be moved
    /// on its own as the second thing.
    /// </summary>
    [Serializable]
    public class ScriptObject_LevelExit : ScriptableGameObject
    {
        /// <summary>
        /// Returning false means this object never asks to be saved through ShouldSave.
        /// </summary>
        internal override bool ShouldSave()
        {
            return false;
        }
        
        public string StartLevel{get; set;}
        /// <summary>
        /// The unique ID of the level the exit leads to, -1 when it leads nowhere.
        /// </summary>
        public int DestinationID = -1;
        /// <summary>
        /// The name of the level with DestinationID, from the loaded overview.
        /// </summary>
        [XmlIgnore]
        public string DestinationLevel
        {
            get
            {
                OverviewMapSelector overview = GameStatePlayGame.Overview ?? GameStateGameModeEditor.currentOverview;
                return overview != null && overview.MapLookup.ContainsKey(DestinationID) ? overview.MapLookup[DestinationID].LevelName : "";
            }
            set
            {
                OverviewMapSelector overview = GameStatePlayGame.Overview ?? GameStateGameModeEditor.currentOverview;
                DestinationID = overview != null ? overview.GetLevelIndexOf(value) : -1;
            }
        }
        public string DestinationMarker {get; set;}
        public LevelExitType exitType = LevelExitType.DEFAULT;
        /// <summary>
        /// The side of the level the exit is on.
        /// </summary>
        public StickDirection Direction;
        /// <summary>
        /// The player arrives on StartPoint rather than on the exit.
        /// </summary>
        public bool PlayerStandStill;
        public bool ValidNPCExit = true;
        public bool ShouldDrawOnLocalMap = true;
        /// <summary>
        /// The exit takes the player indoors.
        /// </summary>
        public bool LeadsToInterior;
        /// <summary>
        /// A closed exit takes nobody anywhere.
        /// </summary>
        public bool Open = true;
        [XmlIgnore]
        private int portalOpenFrames;
        private const int PORTAL_OPEN_FRAMES = 120;

        public Point StartPoint { get; set; }

        internal override bool HasSecondThing()
        {
            return true;
        }

        internal override string GetObjectInfo()
        {
            return "LevelExit";
        }

        /// <summary>
        /// Shifts only StartPoint by the given offset, leaving Location where it is.
        /// </summary>
        internal override void MoveSecondThing(int x, int y)
        {
            StartPoint = new Point(StartPoint.X + x, StartPoint.Y + y);
        }

        /// <summary>
        /// Moving the whole exit carries StartPoint along, so the marker keeps its offset from the
        /// rectangle.
        /// </summary>
        internal override void AdjustLocation(int x, int y)        
        {
            base.AdjustLocation(x, y);
            StartPoint += new Point(x, y);
        }

        public ScriptObject_LevelExit()
        {
            
        }

        /// <summary>
        /// Sets up a level's link; a destination other than -1 replaces the one it has.
        /// </summary>
        internal void Init(int destinationID)
        {
            Init();
            if (destinationID != -1)
            {
                DestinationID = destinationID;
            }
        }

        internal void AdjustLocation(Point change)
        {
            AdjustLocation(change.X, change.Y);
        }

        internal void SetExitState(bool open)
        {
            Open = open;
        }

        /// <summary>
        /// Opens the exit with a glow that grows and fades over PORTAL_OPEN_FRAMES.
        /// </summary>
        internal void StartPortalOpenSequence()
        {
            SetExitState(true);
            portalOpenFrames = PORTAL_OPEN_FRAMES;
            SoundManager.PlaySound("MineUnlock");
        }

        public override void Update()
        {
            if (portalOpenFrames > 0)
            {
                portalOpenFrames--;
            }
        }

        /// <summary>
        /// The Location argument is not used here, and StartLevel is not copied by these lines.
        /// </summary>
        public ScriptObject_LevelExit(ScriptObject_LevelExit existing, Point Location) 
        {            
            DestinationID = existing.DestinationID;
            DestinationMarker = existing.DestinationMarker;
            exitType = existing.exitType;
            Direction = existing.Direction;
            PlayerStandStill = existing.PlayerStandStill;
            ValidNPCExit = existing.ValidNPCExit;
            ShouldDrawOnLocalMap = existing.ShouldDrawOnLocalMap;
            LeadsToInterior = existing.LeadsToInterior;
            StartPoint = existing.StartPoint;
            Copy(existing);
        }

        public override bool EquivalentTo(object obj)
        {
            ScriptObject_LevelExit exitTo = obj as ScriptObject_LevelExit;

            // StartLevel is left out of the comparison, so exits that differ only in StartLevel
            // count as equivalent.
            return exitTo != null && base.EquivalentTo(obj) && 
                DestinationID == exitTo.DestinationID && DestinationMarker == exitTo.DestinationMarker &&
                StartPoint == exitTo.StartPoint;
        }

        /// <summary>
        /// Uses only the base hash, so objects that are equivalent here can still hash alike as
        /// long as the base hash ignores these fields.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override void DrawDebug(BaseGame game)
        {
            base.DrawDebug(game);
            game.DrawColoredRectangle(Location, GetDebugColor());
        }

        public override void Draw(BaseGame game)
        {
            if (portalOpenFrames > 0)
            {
                // The glow grows to three times the exit's size as it fades out
                float progress = 1f - portalOpenFrames / (float)PORTAL_OPEN_FRAMES;
                Rectangle glow = Location;
                glow.Inflate((int)(Location.Width * progress), (int)(Location.Height * progress));
                GameStatePlayGame.AddLightSource(glow, Color.LightBlue * (1f - progress));
            }

            if (GameStateGameModeEditor.ShowGameObjectDetails || GameStatePlayGame.DrawDebug)
            {
                game.DrawColoredRectangle(Location, GetDebugColor());
                // Draws StartPoint as a 10 by 10 square centred on it, for example (100,40) gives
                // the rectangle from (95,35) to (105,45), yellow while the second thing is being
                // moved.
                game.DrawColoredRectangle(new Rectangle(StartPoint.X - 5, StartPoint.Y - 5, 10, 10), EditorGameObjectState.MoveSecondThing ? Color.Yellow : (Color.Black * .5f));
            }
        }
        public static Color GetDebugColor()
        {
            return Color.Purple * .5f;
        }
    }
}
