/*
 * Marks a resizable area that pulls the player's camera toward CameraRecenter. Each Update, while
 * the player's movement rectangle overlaps the area, it calls SmoothAway with that point. When
 * editor details or debug drawing are on, the area is drawn as a half-transparent yellow box, with
 * a red outline while the player is inside it.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class CameraTriggerObject : ScriptableGameObject
    {
        public Microsoft.Xna.Framework.Point CameraRecenter;

        public CameraTriggerObject()
        {
            Updateable = true;
        }

        /// <summary>
        /// Builds an instance from a prefab: Copy takes the shared base data, then CameraRecenter
        /// is copied here.
        /// </summary>
        public CameraTriggerObject(CameraTriggerObject fabbedObject)
        {
            Copy(fabbedObject);
            CameraRecenter = fabbedObject.CameraRecenter;
        }

        internal override bool IsInstanceResizable()
        {
            return true;
        }

        public override void Draw(BaseGame game)
        {
            if (GameStateGameModeEditor.ShowGameObjectDetails || GameStatePlayGame.DrawDebug)
            {
                game.DrawColoredRectangle(Location, Color.Yellow * 0.5f);

                // Like Update, this checks that a player exists before reading it.
                if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
                {
                    game.DrawRectOutline(Color.Red, Location);
                }
            }
        }

        public override bool EquivalentTo(object obj)
        {
            return obj is CollisionObject;
        }

        public override void Update()
        {
            // This runs on every update the player stays inside, not only on entry, so SmoothAway
            // keeps being called with the same point.
            if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
            {
                GameStatePlayGame.player.cameraAdjust.SmoothAway(CameraRecenter);
            }
        }

        internal override string GetObjectInfo()
        {
            return "Collision";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
