/*
 * Ends a subtitle when the player dismisses it or moves more than 300 units from the speaker.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ImportantSubtitle : Subtitle
    {
        public static bool PlayerDismiss;
        float WALK_AWAY_DISTANCE = 300;

        public ImportantSubtitle(string t, double d, TextStyleEnum inStyle) : base(t, d, inStyle)
        {

        }

        public override bool HasDialogueFinished(MovementComponent movecomp)
        {
            if (PlayerDismiss)
            {
                // The static flag is cleared when it is read, so one dismissal ends only the first
                // subtitle that checks it.
                PlayerDismiss = false;
                return true;
            }

            return Vector2.Distance(movecomp.Centre, GameStatePlayGame.player.MovementComp.Centre) > WALK_AWAY_DISTANCE;
        }
    }
}
