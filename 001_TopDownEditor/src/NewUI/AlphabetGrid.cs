using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    /// <summary>
    /// The letters A to Z in two rows, to choose things by their first letter. Letters can be
    /// turned off (nothing starts with them); choosing a letter sets CurrentChar and raises
    /// Activated. Below the letters, the outcomes starting with the letter in focus are listed.
    /// </summary>
    class AlphabetGrid : UIElementBase
    {
        private const int COLUMNS = 13;
        private const int CELL = 22;

        private readonly Dictionary<char, UIElementBase> letters = new Dictionary<char, UIElementBase>();
        private readonly UILabel outcomesLabel;
        private List<string> outcomes = new List<string>();
        private char shownLetter;

        public char CurrentChar { get; private set; } = ' ';

        public AlphabetGrid(UIElementBase parent, Point offset)
            : base(parent, new Rectangle(offset.X, offset.Y, COLUMNS * CELL, CELL * 2 + 20), false)
        {
            for (char ch = 'A'; ch <= 'Z'; ch++)
            {
                int index = ch - 'A';
                UIElementBase letter = new UIEmpty(this, new Rectangle(index % COLUMNS * CELL, index / COLUMNS * CELL, CELL, CELL)) { Selectable = true };
                new UILabel(letter, ch.ToString(), new Point(CELL / 2, 3), UILabel.TextHAlignments.Center);
                char chosen = ch;
                UIFeature_Pressable pressable = letter.AddFeature(new UIFeature_Pressable(letter, Actions.Select)) as UIFeature_Pressable;
                pressable.Clicked += () => Choose(chosen);
                letters.Add(ch, letter);
            }
            outcomesLabel = new UILabel(this, "", new Point(0, CELL * 2 + 4));
        }

        private void Choose(char ch)
        {
            CurrentChar = ch;
            Activate();
        }

        public void DisableAllLetters()
        {
            foreach (UIElementBase letter in letters.Values)
            {
                letter.Disabled = DisabledValues.Disabled;
            }
        }

        public void EnableLetter(char ch)
        {
            if (letters.TryGetValue(char.ToUpperInvariant(ch), out UIElementBase letter))
            {
                letter.Disabled = DisabledValues.None;
            }
        }

        /// <summary>
        /// What the letters lead to, listed under the grid for the letter in focus.
        /// </summary>
        public void SetAvailableOutcomes(List<string> available)
        {
            outcomes = available;
        }

        protected override void Update()
        {
            foreach (KeyValuePair<char, UIElementBase> letter in letters)
            {
                if (letter.Value.IsSelfSelected && letter.Key != shownLetter)
                {
                    shownLetter = letter.Key;
                    outcomesLabel.SetText(string.Join(", ", outcomes.FindAll(o => o.Length > 0 && char.ToUpperInvariant(o[0]) == shownLetter)));
                }
            }
        }
    }
}
