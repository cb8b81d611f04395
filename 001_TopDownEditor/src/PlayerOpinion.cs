using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Class to keep track of the overall opinion the creater has of the player.
    /// Will determine what reward may be granted for a piece of keeping or not.
    /// </summary>
    public class PlayerOpinion
    {
        /// <summary>
        /// Opinions are shown until their countdown runs out, and Update drops them again, so this
        /// list only holds bubbles still on screen.
        /// </summary>
        List<OpinionReaction> ActiveOpinions = new List<OpinionReaction>();

        /// <summary>
        /// AwarenessCumulative and OpinionCanChange are read or written nowhere else in this class.
        /// </summary>
        private double AwarenessCumulative;
        private int happinessCumulative;
        public bool OpinionCanChange = true;

        /// <summary>
        /// The sim holding this opinion; its save data keeps the score.
        /// </summary>
        internal ScriptSimBase Owner;

        /// <summary>
        /// Each rating spans RATING_WIDTH points; Neutral is centred on 0, from -50 to 49.
        /// </summary>
        private const int RATING_WIDTH = 100;

        private int HappinessCumulative
        {
            get { return Owner != null ? Owner.saveData.HappinessCumulative : happinessCumulative; }
            set { if (Owner != null) Owner.saveData.HappinessCumulative = value; else happinessCumulative = value; }
        }

        public FriendshipRating CurrentRating
        {
            get { return RatingFromCumulative(HappinessCumulative); }
        }

        /// <summary>
        /// For example -50 to 49 is Neutral, 50 to 149 Friendly, and 250 or more Love.
        /// </summary>
        public static FriendshipRating RatingFromCumulative(int cumulative)
        {
            int rating = (int)FriendshipRating.Neutral + (int)Math.Floor((cumulative + RATING_WIDTH / 2) / (double)RATING_WIDTH);
            return (FriendshipRating)MathHelper.Clamp(rating, (int)FriendshipRating.Hatred, (int)FriendshipRating.Love);
        }

        /// <summary>
        /// How far through its rating the score is, 0 to 1; past the ends it stays at 0 or 1.
        /// </summary>
        public float GetRatingProgress(int cumulative)
        {
            float progress = (cumulative + RATING_WIDTH / 2) / (float)RATING_WIDTH - (int)RatingFromCumulative(cumulative) + (int)FriendshipRating.Neutral;
            return MathHelper.Clamp(progress, 0f, 1f);
        }

        public float GetRatingProgress()
        {
            return GetRatingProgress(HappinessCumulative);
        }

        /// <summary>
        /// Puts the score in the middle of the rating.
        /// </summary>
        internal void SetCurrentRating(FriendshipRating rating)
        {
            HappinessCumulative = ((int)rating - (int)FriendshipRating.Neutral) * RATING_WIDTH;
        }

        /// <summary>
        /// Raises the score to the start of the next rating, up to Love.
        /// </summary>
        internal void AddRating()
        {
            if (CurrentRating < FriendshipRating.Love)
                HappinessCumulative = ((int)CurrentRating + 1 - (int)FriendshipRating.Neutral) * RATING_WIDTH - RATING_WIDTH / 2;
        }

        /// <summary>
        /// Lowers the score to the start of the rating below, down to Hatred.
        /// </summary>
        internal void DropRating()
        {
            if (CurrentRating > FriendshipRating.Hatred)
                HappinessCumulative = ((int)CurrentRating - 1 - (int)FriendshipRating.Neutral) * RATING_WIDTH - RATING_WIDTH / 2;
        }

        /// <summary>
        /// Adds the amount (negative to take) to the score.
        /// </summary>
        internal void AdjustRating(int amount)
        {
            HappinessCumulative += amount;
        }

        internal List<OpinionReaction> GetOpinions()

        {
            return ActiveOpinions;
        }

        internal string GetFriendshipRatingContext()
        {
            string text = TextManager.GiveMeText("FriendshipRating_" + CurrentRating, false);
            return text != "" ? text : CurrentRating.ToString();
        }

        /// <summary>
        /// "GOOD" while happy with the player, else "BAD"; a dialogue key suffix.
        /// </summary>
        internal string GetSimpleContext()
        {
            return IsHappyWithPlayer() ? "GOOD" : "BAD";
        }

        /// <summary>
        /// "HIGH" from Like up, "LOW" below Neutral, else "MID"; a dialogue key suffix.
        /// </summary>
        internal string GetSimpleRatingContext()
        {
            if (CurrentRating >= FriendshipRating.Like)
                return "HIGH";
            return CurrentRating < FriendshipRating.Neutral ? "LOW" : "MID";
        }


        // Keep track of last time receiving food and petting for happiness to limit the number of times this can
        // be abused.
        public int LastEatingHappinessDay = -1;
        public int LastPettingHappinessDay = -1;
        public PlayerOpinion()
        {

        }

        /// <summary>
        /// IsDead counts an opinion down every time it is asked, so this must run once per frame;
        /// each bubble lasts about 100 calls.
        /// </summary>
        public void Update()
        {
            // clean up dead emoticons
            for (int i = ActiveOpinions.Count - 1; i >= 0; i--)
            {
                if (ActiveOpinions[i].IsDead())
                {
                    ActiveOpinions.RemoveAt(i);
                }
            }
        }

        public void DrawUI(BaseGame game, Vector2 location)
        {
            for (int i = 0; i < ActiveOpinions.Count; i++)
            {
                ActiveOpinions[i].Draw(game, location);
            }
        }

        /// <summary>
        /// A happy reaction is accepted at most once per day from eating and once per day from
        /// petting; a repeat on the same day returns before the bubble, the score or the event is
        /// added.
        /// </summary>
        internal void AddReaction(OpinionType intype, bool eating = false)
        {
            if (intype == OpinionType.HAPPY)
            {
                // happy is linked to eating and petting only, can run once per day per source
                if (eating)
                {
                    if (LastEatingHappinessDay == GameStatePlayGame.CURRENT_DAY)
                        return;
                    LastEatingHappinessDay = GameStatePlayGame.CURRENT_DAY;
                } else
                {
                    if (LastPettingHappinessDay == GameStatePlayGame.CURRENT_DAY)
                        return;
                    LastPettingHappinessDay = GameStatePlayGame.CURRENT_DAY;
                }
            }

            // FOLLOW shows a bubble but changes neither the score nor the events.
            ActiveOpinions.Add(new OpinionReaction(intype));
            if (intype == OpinionType.HAPPY)
            {
                // Each happy reaction adds 20 and each sad or angry one takes 20, so a single
                // happy reaction (20) already passes the threshold of 10.
                HappinessCumulative += 20;

                GameStatePlayGame.player.eventsController.Add(EventType.POSITIVE, 0);
            }
            else if (intype == OpinionType.SAD || intype == OpinionType.ANGRY)
            {
                HappinessCumulative -= 20;
                GameStatePlayGame.player.eventsController.Add(EventType.NEGATIVE, 0);
            }

        }

        /// <summary>
        /// A reaction whose score change is scaled: a pleased type adds 20 and a displeased one
        /// takes 20, extraHappinessReward is added to that, and the sum is multiplied. Eating and
        /// petting keep their once-per-day limit on HAPPY; other sources have none. An aftereffect
        /// keeps the bubble up that many more times as long.
        /// </summary>
        internal void AddReaction(OpinionType intype, float multiplier, bool eating = false, bool petting = false, int extraHappinessReward = 0, int aftereffect = 0)
        {
            if (intype == OpinionType.HAPPY && (eating || petting))
            {
                if ((eating ? LastEatingHappinessDay : LastPettingHappinessDay) == GameStatePlayGame.CURRENT_DAY)
                    return;
                if (eating)
                    LastEatingHappinessDay = GameStatePlayGame.CURRENT_DAY;
                else
                    LastPettingHappinessDay = GameStatePlayGame.CURRENT_DAY;
            }

            ActiveOpinions.Add(new OpinionReaction(intype, aftereffect));
            int change = extraHappinessReward;
            switch (intype)
            {
                case OpinionType.HAPPY:
                case OpinionType.ADORING:
                case OpinionType.AMUSED:
                case OpinionType.OK:
                case OpinionType.PLAY_BABY:
                    change += 20;
                    break;
                case OpinionType.SAD:
                case OpinionType.ANGRY:
                case OpinionType.ANNOYED:
                case OpinionType.DISGUSTED:
                case OpinionType.SCARED:
                case OpinionType.UNHAPPY_BABY:
                    change -= 20;
                    break;
            }
            change = (int)(change * multiplier);
            HappinessCumulative += change;
            if (change > 0)
                GameStatePlayGame.player.eventsController.Add(EventType.POSITIVE, 0);
            else if (change < 0)
                GameStatePlayGame.player.eventsController.Add(EventType.NEGATIVE, 0);
        }

        internal bool IsHappyWithPlayer()
        {
            // Because steps are 20, a score of 0 reads as neutral, 20 and up as happy and -20 and
            // below as sad.
            return HappinessCumulative > 10;
        }

        internal int GetHappinessAsIcon()
        {
            if (IsHappyWithPlayer())
            {
                return UI_GiftGiving.happyFace;
            }
            else if (HappinessCumulative < 0)
            {
                return UI_GiftGiving.sadFace;
            }
            return UI_GiftGiving.neutralFace;
        }
    }

    public class Opinion
    {
        private OpinionType type;
        private int duration = 100;

        public Opinion(OpinionType inType)
        {
            type = inType;
        }

        /// <summary>
        /// Calling this has a side effect: it uses up one step of the lifetime, so checking twice a
        /// frame halves how long a bubble shows.
        /// </summary>
        public bool IsDead()
        {
            duration--;
            if (duration <= 0)
                return true;

            return false;
        }

        public void Draw(BaseGame game, Vector2 location)
        {
            switch (type)
            {
                case OpinionType.HAPPY:
                    // As duration falls from 100 to 0 the offset goes from 0 to -100, so the
                    // sprite rises 100 pixels while its alpha fades from 1 to 0.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25167), location + new Vector2(0, duration - 100), Color.White * (duration / 100.0f));
                    break;
                case OpinionType.SAD:
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25168), location + new Vector2(0, duration - 100), Color.White * (duration / 100.0f));
                    break;
                case OpinionType.ANGRY:
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25168), location + new Vector2(0, duration - 100), Color.White * (duration / 100.0f));
                    break;
                case OpinionType.FOLLOW:
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25167), location + new Vector2(0, duration - 100), Color.White * (duration / 100.0f));
                    break;
            }
        }

    }
}
