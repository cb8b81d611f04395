/*
 * Implements the achievement backend on Steam through the Steamworks SteamUserStats calls. Each
 * achievement type is translated to a Steam API name through a fixed table, and a type missing
 * from the table fails both operations without calling Steam. Syncing sets the achievement and
 * asks Steam to store stats only if that succeeds. Reading asks Steam whether the achievement is
 * unlocked. Failures come back as false and reach AchievementManager through
 * AchievementAPIManager, which also absorbs exceptions.
 */
using System.Collections.Generic;
using Steamworks;

namespace TopDownEditor
{
    public class SteamAchievementAPI : AchievementAPI
    {
        /// <summary>
        /// Maps each achievement type to the API name Steam uses for it. These strings must match
        /// the names Steam knows exactly, including punctuation and spacing, or the SteamUserStats
        /// calls report failure. A catalogue entry with no mapping here always fails to sync, so
        /// its NeedsSync flag stays set and Update retries it on every call.
        /// </summary>
        public Dictionary<AchievementType, string> SteamAchievementID = new Dictionary<AchievementType, string>()
        {
            {AchievementType.ItsRaw, "Its_Raw_Stat " },
            {AchievementType.HailToTheChef, "Hail_to_the_Chef_Stat" },
            {AchievementType.IronMaiden, "Iron_Maiden_Stat" },
            {AchievementType.HittingTheSweetSpots, "Hitting_the_Sweet_Spots_Stat" },
            {AchievementType.JustASpoonfulOfSugar, "Just_a_Spoonful_of_Sugar_Stat" },
            {AchievementType.GeorgeThinksItsMarvellous, "George_Thinks_its_Marvellous_Stat" },
            {AchievementType.OpenAllHours, "Open_All_Hours_Stat" },
            {AchievementType.YoureSpecial, "Youre_Special_Stat" },
            {AchievementType.PerkyBlinder, "Perky_Blinder_Stat" },
            {AchievementType.YouveGotAFriendInMe, "Youve_got_a_friend_in_me_Stat" },
            {AchievementType.TheyLikeMe, "They_Like_Me!_Stat" },
            {AchievementType.TheNPCWhoLovedMe, "The_NPC_Who_Loved_Me_Stat" },
            {AchievementType.AHitchInTime, "A_Hitch_in_Time_Stat" },
            {AchievementType.KinderSurprise, "Kinder_Surprise_Stat" },
            {AchievementType.CombYourHeir, "Comb_Your_Heir_Stat" },
            {AchievementType.OohYouShouldntHave, "Ooh_you_shouldnt_have!_Stat" },
            {AchievementType.TheseAreTheThreeOfMyFavouriteThings, "These_are_three_of_my_favourite_things_Stat" },
            {AchievementType.NoticeableProgress, "Noticeable_Progress_Stat" },
            {AchievementType.IllCryIfIWantTo, "Ill_Cry_if_I_Want_To_Stat" },
            {AchievementType.PicnicInTheWoods, "Picnic_in_the_Woods_Stat" },
            {AchievementType.YoureSimplyTheBest, "Youre_Simply_the_Best_Stat" },
            {AchievementType.HagsToTheLeftOfMeCroakersToTheRight, "Hags_to_the_Left_of_Me_Croakers_to_the_Right_Stat" },
            {AchievementType.StuckInTheMiddleWithYou, "Stuck_in_the_Middle_With_You_Stat" },
            {AchievementType.WhenTheGoingGetsTough, "When_the_Going_gets_Tough_Stat" },
            {AchievementType.TheToughGetGoing, "The_Tough_Get_Going_Stat" },
            {AchievementType.LikeABoss, "Like_A_Boss_Stat" },
            {AchievementType.CrackingCartography, "Cracking_Cartography_Stat" },
            {AchievementType.AllMappedOut, "All_Mapped_Out_Stat" },
            {AchievementType.ABriarEngagement, "A_Briar_Engagement_Stat" },
            {AchievementType.ParadiseFound, "Paradise_Found_Stat" },
            {AchievementType.TheRambleInTheBramble, "The_Ramble_in_the_Bramble_Stat" },
            {AchievementType.VacuumPacked, "Vacuum_Packed_Stat" },
            {AchievementType.SuperCasanova, "Super_Casanova_Stat" },
            {AchievementType.AbsoluteBeginners, "Absolute_Beginners_Stat" },
            {AchievementType.NowIAmTheMaster, "Now_I_am_the_Master_Stat" },
            {AchievementType.ProficiencyCycling, "Proficiency_Cycling_Stat" },
            {AchievementType.HareRaisingPrices, "Hareraising_prices_Stat" },
            {AchievementType.WeveOnlyJustBegun, "We've_only_just_begun_Stat" },
            {AchievementType.DidntChickenOut, "Didnt_Chicken_Out_Stat" },
            {AchievementType.IsTheKidNapping, "Is_the_Kid_napping?_Stat" },
            {AchievementType.PumpedUp, "Pumped_Up_Stat" },
            {AchievementType.AQuickJibberJabber, "A_Quick_JibberJabber_Stat" },
            {AchievementType.ShameOnMe, "Shame_on_me_Stat" },
            {AchievementType.MysteriesInSpades, "Mysteries_in_Spades_Stat" },
            {AchievementType.ThreesTheCharm, "Threes_the_charm_Stat" },
            {AchievementType.SnakeSolids, "Snake_Solids_Stat" },
            {AchievementType.OFrabjousDayCalloohCallay, "O_frabjous_day!_Callooh!_Callay_Stat" },
            {AchievementType.YayBigSpender, "Yay_Big_Spender_Stat" },
            {AchievementType.CockAHoop, "Cock_A_Hoop_Stat" },
            {AchievementType.BeatTheBanker, "Beat_the_banker_Stat" },
            {AchievementType.ItWasFete, "It_Was_Fete_Stat" },
            {AchievementType.PlayItBackwards, "Play_it_Backwards_Stat" },
            {AchievementType.Pricebusters, "Pricebusters!_Stat" },
            {AchievementType.SecretShopper, "Secret_Shopper_Stat" },
            {AchievementType.WouldEdwardWoodwardIfHeCould, "Would_Edward_Woodward_if_he_could?_Stat" },
            {AchievementType.ThatWasMyFoot, "That_was_my_foot_Stat" },
            {AchievementType.IdRatherKeepTheCow, "Id_Rather_Keep_the_Cow_Stat" },
            {AchievementType.WhyDidTheChickenCrossTheRoad, "Why_did_the_chicken_cross_the_road?_Stat" },
            {AchievementType.TheJaunting, "The_Jaunting_Stat" },
            {AchievementType.FieldOfScreams, "Field_of_Screams_Stat" },
            {AchievementType.ClowningAround, "Clowning_around_Stat" },
            {AchievementType.ThereWillBeBlood, "There_Will_Be_Blood_Stat" },
            {AchievementType.TotalCarnage, "Total_Carnage_Stat" },
            {AchievementType.SpawnCamper, "Spawn_camper_Stat" },
            {AchievementType.IsItSafeToEat, "Is_it_safe_to_eat?_Stat" },
            {AchievementType.AllergySeason, "Allergy_Season_Stat" },
            {AchievementType.ALodeOfFun, "A_Lode_of_Fun_Stat" },
            {AchievementType.SeeingStars, "Seeing_Stars_Stat" },
            {AchievementType.InGoodGraces, "In_good_graces_Stat" },
            {AchievementType.ALiteralGodsend, "A_Literal_Godsend_Stat" }
        };

        /// <summary>
        /// Returns true only when Steam accepted the unlock, which lets AchievementManager.Update
        /// clear the record's NeedsSync flag.
        /// </summary>
        public override bool TrySyncAchievement(Achievement achievement)
        {
            // An unmapped type returns false before any Steam call is made.
            if (!SteamAchievementID.TryGetValue(achievement.AchievementType, out string APIName))
                return false;

            // SetAchievement changes the unlock state on the local Steam client.
            bool success = SteamUserStats.SetAchievement(APIName);

            // StoreStats is called only after a successful set, to send the new state on to Steam;
            // its own result is not part of the returned value.
            if (success)
                SteamUserStats.StoreStats();

            return success;
        }

        /// <summary>
        /// Used by SetupAchievements to pull unlock state into the saved records.
        /// </summary>
        public override bool TryGetAchievementFromAPI(Achievement achievement, out bool complete)
        {
            // The out parameter must be assigned before the early return, so it is preset to
            // false.
            complete = false;

            if (!SteamAchievementID.TryGetValue(achievement.AchievementType, out string APIName))
                return false;

            // Returns whether Steam answered. When it did, complete holds the unlock state;
            // otherwise the caller leaves the saved record unchanged.
            return SteamUserStats.GetAchievement(APIName, out complete);
        }


    }
}
