/*
 * An ability with a cooldown. Update sets IsEnabled once minimumcharge seconds have passed since
 * lastusetime. TryAbility checks that flag, records the use time and applies the action to the
 * target. Draw shows a slot in the action type's colour, dimmed while the ability recharges, with
 * the remaining seconds on it. Update must run for IsEnabled to change, since TryAbility reads the
 * flag without checking the time.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    public class PlayerAction
    {
        public ActionType TypeOfAction;
        public double maximimcharge;
        public double minimumcharge = 0.8;
        /// <summary>
        /// Passed on to DmgOverTime and StatusEffect as a duration in seconds; -1 means permanent.
        /// </summary>
        public double Duration = 10;
        public int RawDamage = 5;
        /// <summary>
        /// Starts far in the past so the ability is ready at game start.
        /// </summary>
        public double lastusetime = -999999;
        public bool IsEnabled = true;

        public PlayerAction(int Dmg, double mincharge, ActionType typeo)
        {
            RawDamage = Dmg;
            minimumcharge = mincharge;
            TypeOfAction = typeo;
        }

        public void Update()
        {
            // Used at 12.0 with a charge of 0.8, the ability stays disabled until game time passes
            // 12.8; the test is strictly greater.
            if (lastusetime + minimumcharge < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
        }

        public void Draw(BaseGame game, Rectangle slotlocation, string key)
        {
            // Used at 12.0 with a charge of 0.8 and drawn at 12.3, this is 0.5, shown as "0.5" by
            // the F1 format.
            double remainingcharge = (lastusetime + minimumcharge) - BaseGame.gametime.TotalGameTime.TotalSeconds;
            // Multiplying an XNA Color by 0.4 scales all four channels, alpha included, so a
            // disabled slot is both darker and more transparent.
            game.DrawColoredRectangle(slotlocation, GetColorForActionType() * (IsEnabled ? 1 : .4f));

            Vector2 textlocation = new Vector2(slotlocation.X, slotlocation.Y);
            game.DrawNumberString(key, textlocation, Color.White * 0.7f);
            if (remainingcharge > 0)
            {
                // The countdown goes a quarter of the way across and a third of the way down the
                // slot; the key label stays at the top-left corner.
                textlocation.X = slotlocation.X + slotlocation.Width / 4;
                textlocation.Y = slotlocation.Y + slotlocation.Height / 3;
                game.DrawNumberString(remainingcharge.ToString("F1"), textlocation, Color.White);
            }
        }

        private Color GetColorForActionType()
        {
            switch (TypeOfAction)
            {
                case ActionType.DAMAGE:
                    return Color.Red;
                case ActionType.DOT:
                    return Color.MediumPurple;
                case ActionType.HEAL:
                    return Color.Green;
                case ActionType.STATUS:
                    return Color.Yellow;
                default:
                    return Color.Black;

            }
        }

        public void TryAbility(ExileGameEntity target)
        {
            if (IsEnabled && target != null)
            {
                // The use time is recorded before the effect is applied; IsEnabled turns false on
                // the next Update.
                lastusetime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                target.AffectedByAction(this);
            }
        }
    }
}
