/*
 * Delivers a letter to the player's mailbox and can open it straight away. Run first records which
 * annual competition the letter belongs to. It then adds the letter's number to the saved mails
 * and reloads the mailbox UI. When AutoOpen is set, it looks that mail up and displays it.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SendPlayerLetter : Behaviour
    {
        public BehaviourData Data;

        public SendPlayerLetter(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SendPlayerLetter, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The enum's integer value serves two purposes. It is the entry stored in MailsFound,
            // and it is the ID used to fetch the mail below.
            int letterType = (int)Data.LetterType;

            // Invite and result letters map to their competition. Any other letter type leaves
            // LetterCompetition holding whatever it held before.
            if (Data.LetterType == PlayerLetterType.BakeOffInvite || Data.LetterType == PlayerLetterType.BakeOffResults)
            {
                AnnualCompetitionManager.LetterCompetition = AnnualCompetitionType.BakeOff;
            }
            else if (Data.LetterType == PlayerLetterType.FlowerShowInvite || Data.LetterType == PlayerLetterType.FlowerShowResults)
            {
                AnnualCompetitionManager.LetterCompetition = AnnualCompetitionType.FlowerShow;
            }
            else if (Data.LetterType == PlayerLetterType.FishingCompInvite || Data.LetterType == PlayerLetterType.FishingCompResults)
            {
                AnnualCompetitionManager.LetterCompetition = AnnualCompetitionType.FishingComp;
            }
            else if (Data.LetterType == PlayerLetterType.VegetableShowInvite || Data.LetterType == PlayerLetterType.VegetableShowResults)
            {
                AnnualCompetitionManager.LetterCompetition = AnnualCompetitionType.VegetableShow;
            }

            // The save entry is added before the mailbox reloads, and the GetMail lookup below
            // runs after both.
            GameStatePlayGame.saveData.PlayerData.MailsFound.Add(letterType);
            GameStatePlayGame.player.ui_Mailbox.LoadMails();

            if (Data.AutoOpen)
            {
                // The lookup asks only for MailType.Info with this letter's ID.
                Mail tempMail = GameStatePlayGame.player.ui_Mailbox.GetMail(letterType, MailType.Info);

                // If no mail matches, nothing is shown and the node still succeeds.
                if (tempMail != null)
                {
                    GameStatePlayGame.player.DisplaySingleMail(tempMail);
                }
            }

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public PlayerLetterType LetterType;
            [EditorTooltip("MISSING.")]
            public bool AutoOpen;

            public BehaviourData() : base(BehaviourType.SendPlayerLetter)
            {
            }
        }
    }
}
