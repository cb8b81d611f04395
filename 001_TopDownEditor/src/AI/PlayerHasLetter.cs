/*
 * A condition that succeeds when the chosen letter type is in either the player's found mails or
 * opened mails.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Check if a player has received a letter of a given type.")]
    public class PlayerHasLetter : Behaviour, IConditional
    {
        public BehaviourData Data;

        public PlayerHasLetter(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.PlayerHasLetter, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            int letterType = (int) Data.LetterType;

            // Both lists hold letter types as ints. A letter counts whether it has only been found
            // or has already been opened, so a match in either list is enough.
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains(letterType))
                return BehaviourStatus.Success;

            if (GameStatePlayGame.saveData.PlayerData.MailsOpened.Contains(letterType))
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which letter?")]
            public PlayerLetterType LetterType;

            public BehaviourData() : base(BehaviourType.PlayerHasLetter)
            {
            }
        }
    }
}
