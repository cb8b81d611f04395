/*
 * Tracks a baby's opinion score, clamped to -100..200 and starting at 50, together with two flags
 * that limit the interaction and play rewards to once per day. Interactions, play and object
 * reactions raise or lower the score through the clamped adjuster. HandleNewDay should run once
 * per day: it applies the neglect penalty, clears both flags, then acts on the resulting mood
 * band. A happy baby adds to the player's collectable money; an unhappy one gives the partner sim
 * a negative reaction.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class BabyMood
    {
        /// <summary>
        /// Set by the first interaction of the day and cleared in HandleNewDay; an unset flag at
        /// day end costs one point.
        /// </summary>
        public bool InteractedThisDay;
        public bool PlayedThisDay;

        public int Opinion = OpinionStart;

        internal void BabyInteracted()
        {
            // Repeat interactions on the same day give nothing.
            if (!InteractedThisDay)
            {
                InteractedThisDay = true;
                OpinionAdjust(OpinionInteractReward);
            }
        }

        internal void BabyPlay(ScriptSimBase sim)
        {
            if (!PlayedThisDay)
            {
                PlayedThisDay = true;
                // The result is the old score plus one, but never less than 20. For example, -30
                // becomes 20 and 60 becomes 61. The result is then clamped to the maximum of 200.
                Opinion = MathHelper.Clamp(Math.Max(Opinion + 1, 20), OpinionMin, OpinionMax);
            }
            // The playing sim's reaction is recorded on every call, even after today's score bonus
            // has already been used.
            sim.Opinion.AddReaction(OpinionType.PLAY_BABY, 1f);
        }

        /// <summary>
        /// Produces text such as "Happy = 120pts | Interacted this day True".
        /// </summary>
        internal string GetDebugOpinion()
        {
            string res = "Neutral ";
            if (IsHappy())
            {
                res = "Happy ";
            }
            else if (IsUnhappy())
            {
                res = "Unhappy ";
            }

            res += $"= {Opinion}pts | Interacted this day {InteractedThisDay}";
            return res;
        }

        const int OpinionMax = 200;
        const int OpinionMin = -100;
        const int OpinionStart = 50;
        const int OpinionHappy = 100;
        const int OpinionUnhappy = 0;
        const int OpinionInteractReward = 1;
        const int OpinionPenaltyPerDayNoInteract = -1;
        const int OpinionRewardUnknownObject = 1;
        const int OpinionRewardLikeObject = 3;
        const int OpinionPenaltyDislikeObject = -2;

        internal void HandleNewDay()
        {
            // The penalty is applied before the mood check below, so it can tip the band. An
            // unvisited baby at 0 drops to -1 and counts as unhappy today.
            if (!InteractedThisDay)
            {
                OpinionAdjust(OpinionPenaltyPerDayNoInteract);
            }
            InteractedThisDay = false;
            PlayedThisDay = false;

            if (IsHappy())
            {
                GameStatePlayGame.player.ptm.CompletedTaskMoneyToCollect += 1;
            }
            else if (IsUnhappy())
            {
                var parent = SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner];
                parent.Opinion.AddReaction(OpinionType.UNHAPPY_BABY, 1f);
            }
        }

        /// <summary>
        /// 100 and above counts as happy, below 0 as unhappy, and anything between as neutral.
        /// </summary>
        internal bool IsHappy()
        {
            return Opinion >= OpinionHappy;
        }

        internal bool IsUnhappy()
        {
            return Opinion < OpinionUnhappy;
        }

        internal void OpinionAdjust(int value)
        {
            Opinion = MathHelper.Clamp(Opinion + value, OpinionMin, OpinionMax);
        }

        /// <summary>
        /// Reactions other than these three leave the score unchanged.
        /// </summary>
        internal void ReactToObject(NPCReaction reaction)
        {
            switch (reaction)
            {
                case NPCReaction.UNKNOWN:
                    OpinionAdjust(OpinionRewardUnknownObject);
                    break;

                case NPCReaction.LIKE:
                    OpinionAdjust(OpinionRewardLikeObject);
                    break;
                case NPCReaction.DISLIKE:
                    OpinionAdjust(OpinionPenaltyDislikeObject);
                    break;
            }
        }
    }
}
