/*
 * Holds one public static on/off flag per UI screen or overlay, all switched together by a single
 * master toggle. The static constructor turns the flags on. ToggleNewUI flips useNewUI and calls
 * Enable or Disable to set the whole group to match.
 */
namespace TopDownEditor.NewUI
{
    public static class Settings
    {
        private static bool useNewUI = true;
        /// <summary>
        /// Any flag added here must also be added to both Enable and Disable; otherwise it keeps
        /// the C# default of false whatever the toggle says.
        /// </summary>
        public static bool General, Calendar, CharacterStatus, PottsNotice, SignPosts, Options, Tasks, Proverbs, MailBox, NoticeBoard, OverlaySummaryObject, OverlaySummaryNPC, BubbleHelp, Sleep, SecretBox, Trader, NPCInteract, OfferingBowl, GoddessOffering, Barter, Storage, Windmill, MarriageDate, DandelionClock, SquealOrNoSqueal, PopUp_NewItem, PopUp_ToolLevelUp, PopUp_Recipe, Banners, Map, MainInventory, Skills, PetWhistle, SingleCharacterStatus, FamilyMonument, TitleScreen, OverlayDialogue, MainDialogue, LemonadeStand;

        static Settings()
        {
            useNewUI = true;
            Enable();
        }

        /// <summary>
        /// Flags changed one by one are overwritten here, because both branches assign the entire
        /// group.
        /// </summary>
        public static void ToggleNewUI()
        {
            useNewUI = !useNewUI;

            if (useNewUI)
            {
                Enable();
            }
            else
            {
                Disable();
            }
        }

        /// <summary>
        /// A chained assignment sets every listed flag in one statement; Disable repeats the same
        /// list with false.
        /// </summary>
        static void Enable()
        {
            General = Calendar = CharacterStatus = PottsNotice = SignPosts = Options = Tasks = Proverbs = OverlaySummaryObject = OverlaySummaryNPC = OverlayDialogue = MainDialogue = PopUp_NewItem = PopUp_ToolLevelUp = Banners = PopUp_Recipe = MainInventory = Skills = MailBox = NoticeBoard = PetWhistle = BubbleHelp = FamilyMonument = TitleScreen = DandelionClock = Sleep = SingleCharacterStatus = SecretBox = Trader = NPCInteract = SquealOrNoSqueal = OfferingBowl = GoddessOffering = Map = Barter = LemonadeStand = Storage = Windmill = MarriageDate = true;
        }

        static void Disable()
        {
            General = Calendar = CharacterStatus = PottsNotice = SignPosts = Options = Tasks = Proverbs = OverlaySummaryObject = OverlaySummaryNPC = OverlayDialogue = MainDialogue = PopUp_NewItem = PopUp_ToolLevelUp = Banners = PopUp_Recipe = MainInventory = Skills = MailBox = NoticeBoard = PetWhistle = BubbleHelp = FamilyMonument = TitleScreen = DandelionClock = Sleep = SingleCharacterStatus = SecretBox = Trader = NPCInteract = SquealOrNoSqueal = OfferingBowl = GoddessOffering = Map = Barter = LemonadeStand = Storage = Windmill = MarriageDate = false;
        }
    }
}
