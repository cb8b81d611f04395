/*
 * Defines the fixed catalogue of achievements the game knows about, each with its type and whether
 * it stays hidden until earned. AchievementManager.SetupAchievements reconciles the saved records
 * against this list: it adds a fresh record for any listed type not yet saved and deletes saved
 * records whose type no longer appears here. AchievementManager.IsSpoiler, and through it the
 * description lookup, reads the hidden flag from this list rather than from the saved record, so
 * edits here reach that check immediately.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// The list is public, static and mutable, and SetupAchievements and IsSpoiler read it
    /// directly. Any change made to it at run time therefore alters which saved records survive the
    /// next setup and which types count as hidden.
    /// </summary>
    public static class AchievementData
    {
        /// <summary>
        /// No entry sets MaxProgress, so each one keeps the field default of 1, and a single
        /// AddProgress(type, 1) or CompleteAchievement call completes it. Spoiler is copied into a
        /// saved record only when that record is first created, so changing it here later leaves
        /// records already on disk as they were. Removing an entry deletes its saved progress on
        /// the next setup. Listing a type twice keeps only the first, because the add step skips
        /// types that are already present and IsSpoiler returns the first match.
        /// </summary>
        public static List<Achievement> Achievements = new List<Achievement>()
        {
            new Achievement() {AchievementType = AchievementType.ItsRaw},
            new Achievement() {AchievementType = AchievementType.HailToTheChef},
            new Achievement() {AchievementType = AchievementType.IronMaiden},
            new Achievement() {AchievementType = AchievementType.HittingTheSweetSpots},
            new Achievement() {AchievementType = AchievementType.JustASpoonfulOfSugar},
            new Achievement() {AchievementType = AchievementType.GeorgeThinksItsMarvellous},
            new Achievement() {AchievementType = AchievementType.OpenAllHours},
            new Achievement() {AchievementType = AchievementType.YoureSpecial},
            new Achievement() {AchievementType = AchievementType.PerkyBlinder},
            new Achievement() {AchievementType = AchievementType.YouveGotAFriendInMe},
            new Achievement() {AchievementType = AchievementType.TheyLikeMe},
            new Achievement() {AchievementType = AchievementType.TheNPCWhoLovedMe},
            new Achievement() {AchievementType = AchievementType.AHitchInTime},
            new Achievement() {AchievementType = AchievementType.KinderSurprise},
            new Achievement() {AchievementType = AchievementType.CombYourHeir, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.OohYouShouldntHave},
            new Achievement() {AchievementType = AchievementType.TheseAreTheThreeOfMyFavouriteThings},
            new Achievement() {AchievementType = AchievementType.NoticeableProgress},
            new Achievement() {AchievementType = AchievementType.IllCryIfIWantTo},
            new Achievement() {AchievementType = AchievementType.PicnicInTheWoods},
            new Achievement() {AchievementType = AchievementType.YoureSimplyTheBest},
            new Achievement() {AchievementType = AchievementType.HagsToTheLeftOfMeCroakersToTheRight},
            new Achievement() {AchievementType = AchievementType.StuckInTheMiddleWithYou},
            new Achievement() {AchievementType = AchievementType.WhenTheGoingGetsTough},
            new Achievement() {AchievementType = AchievementType.TheToughGetGoing},
            new Achievement() {AchievementType = AchievementType.LikeABoss},
            new Achievement() {AchievementType = AchievementType.CrackingCartography},
            new Achievement() {AchievementType = AchievementType.AllMappedOut},
            new Achievement() {AchievementType = AchievementType.ABriarEngagement, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ParadiseFound, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.TheRambleInTheBramble, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.VacuumPacked, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.SuperCasanova},
            new Achievement() {AchievementType = AchievementType.AbsoluteBeginners},
            new Achievement() {AchievementType = AchievementType.NowIAmTheMaster},
            new Achievement() {AchievementType = AchievementType.ProficiencyCycling},
            new Achievement() {AchievementType = AchievementType.HareRaisingPrices, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.WeveOnlyJustBegun},
            new Achievement() {AchievementType = AchievementType.DidntChickenOut},
            new Achievement() {AchievementType = AchievementType.IsTheKidNapping, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.PumpedUp, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.AQuickJibberJabber, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ShameOnMe, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.MysteriesInSpades, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ThreesTheCharm, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.SnakeSolids, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.OFrabjousDayCalloohCallay, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.YayBigSpender},
            new Achievement() {AchievementType = AchievementType.CockAHoop},
            new Achievement() {AchievementType = AchievementType.BeatTheBanker},
            new Achievement() {AchievementType = AchievementType.ItWasFete},
            new Achievement() {AchievementType = AchievementType.PlayItBackwards, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.Pricebusters, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.SecretShopper, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.WouldEdwardWoodwardIfHeCould, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ThatWasMyFoot, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.IdRatherKeepTheCow, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.WhyDidTheChickenCrossTheRoad, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.TheJaunting, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.FieldOfScreams, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ClowningAround, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ThereWillBeBlood, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.TotalCarnage, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.SpawnCamper, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.IsItSafeToEat, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.AllergySeason, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.ALodeOfFun, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.SeeingStars, Spoiler = true},
            new Achievement() {AchievementType = AchievementType.InGoodGraces},
            new Achievement() {AchievementType = AchievementType.ALiteralGodsend}

        };
    }
}
