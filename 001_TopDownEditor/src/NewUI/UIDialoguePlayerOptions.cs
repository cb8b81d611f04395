/*
 * Shows a row of player reply buttons for a conversation. SetOptions destroys the previous options
 * and creates one UIOption per string, spaced 180 apart around the centre. Each option slides into
 * place over 30 frames with its button disabled until the slide ends. A click marks the option
 * Selected, makes the parent dismiss the others, and after a flash and a slide calls
 * SetOptionSelected, which keeps only the first selection and raises OnSelectOption.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI
{
    class UIDialoguePlayerOptions : UIElementBase
    {
        public enum Locations { Top, Bottom }
        private DialogueConversation conversation;
        private Locations location;
        private List<UIOption> uiOptions;

        private UIOption optionSelected;

        /// <summary>
        /// Returns -1 until an option has reported its selection, because the list holds no null
        /// entry.
        /// </summary>
        public int SelectedOptionIndex
        {
            get
            {
                return uiOptions.IndexOf(optionSelected);
            }
        }

        public event Action OnSelectOption;
        public UIDialoguePlayerOptions(DialogueConversation conversation, Locations location)
            : base(conversation, new Rectangle(0, 0, 64 * 10, 128))
        {
            this.location = location;
            this.conversation = conversation;
            uiOptions = new List<UIOption>(4);
        }

        /// <summary>
        /// Resets each option's selection state and counter so that a choice can be made again. The
        /// entry-animation counter is not reset.
        /// </summary>
        public void ClearSelected()
        {
            optionSelected = null;
            foreach (UIOption option in uiOptions)
            {
                option.Reset();
            }
        }


        public void SetOptions(List<string> options)
        {
            ClearSelected();
            foreach (var option in uiOptions)
            {
                option.Destroy();
            }
            uiOptions.Clear();

            for (int i = 0; i < options.Count; i++)
            {
                Point idealOffset = Point.Zero;
                // The options are centred around zero: 3 options sit at -180, 0 and 180, and 2
                // options at -90 and 90.
                idealOffset.X = (int)(((options.Count - 1) * -.5f + i) * 180f);
                idealOffset.Y = -112;
                uiOptions.Add(new UIOption(this, options[i], idealOffset, this) { HAlign = HAligns.Center, VAlign = VAligns.Center });
            }
        }

        /// <summary>
        /// Called from an option's click handler. It dismisses every other option and raises the
        /// clicked one above its siblings.
        /// </summary>
        private void OptionClicked(UIOption clickedOption)
        {
            foreach (UIOption option in uiOptions)
            {
                if (option != clickedOption)
                {
                    option.Dismiss();
                }
            }
            BringChildToTop(clickedOption);
        }

        /// <summary>
        /// Only the first report counts. Later calls are ignored until ClearSelected clears
        /// optionSelected.
        /// </summary>
        protected void SetOptionSelected(UIOption selectedOption)
        {
            if (optionSelected == null)
            {
                optionSelected = selectedOption;

                if (OnSelectOption != null)
                {
                    OnSelectOption();
                }
            }

        }

        protected class UIOption : UIElementBase
        {
            private enum States
            {
                None, Selected, Dismissed
            }

            private States state;
            /// <summary>
            /// Counts entry frames from 0 to 30. It also drives the entry easing and is never
            /// reset, so a reset option keeps its final position.
            /// </summary>
            private int animateIn;
            private int selectCounter;
            private Point idealOffset;

            private UIButton button;

            private UIDialoguePlayerOptions playerOptions;

            public UIOption(UIElementBase parent, string text, Point idealOffset, UIDialoguePlayerOptions playerOptions)
                : base(parent, new Rectangle(0, 0, 160, 48))
            {
                Selectable = false;
                ScissorChildren = true;
                button = (new UIButton(this, 0, 0, Offset.Width, text)).Align(Aligns.TopCenter) as UIButton;
                button.AddPointer(Directions.Down);
                this.idealOffset = idealOffset;
                this.playerOptions = playerOptions;
            }

            public void Reset()
            {
                state = States.None;
                selectCounter = 0;
            }

            /// <summary>
            /// The height follows the button plus 16 every frame. Selectable is forced off each
            /// frame so that only the button can take focus.
            /// </summary>
            protected override void Update()
            {
                Offset.Height = button.Offset.Height + 16;
                button.Offset.Width = Offset.Width;

                Selectable = false;
                switch (state)
                {
                    // Frames 1 to 19 flash the option, visible when the counter mod 8 is below 5.
                    // Frames 21 to 39 ease X from its ideal value toward 0 and Y down by 64. Frame
                    // 50 starts the out animation, and from frame 40 on, once the option is
                    // invisible, the selection is reported.
                    case States.Selected:
                        selectCounter++;
                        int flashStartFrames = 20;
                        int selectFrames = flashStartFrames + 20;

                        if (selectCounter < selectFrames)
                        {
                            Visible = selectCounter >= flashStartFrames || selectCounter % 8 < 5;
                        }
                        if (selectCounter > flashStartFrames && selectCounter < selectFrames)
                        {
                            Offset.Location = new Point(idealOffset.X - (int)(PennerDoubleAnimation.QuadEaseOut(selectCounter - flashStartFrames, 0, idealOffset.X, selectFrames - flashStartFrames)),
                           idealOffset.Y + (int)(PennerDoubleAnimation.QuadEaseOut(selectCounter - flashStartFrames, 0, 64, selectFrames - flashStartFrames)));

                        }
                        if (selectCounter == selectFrames + 10)
                        {
                            AnimateOut(AnimationTypes.Big, 1.5f, 1f);
                        }
                        if (selectCounter >= selectFrames && !Visible)
                        {
                            playerOptions.SetOptionSelected(this);
                        }
                        break;
                    case States.Dismissed:

                        break;
                    default:

                        int animateInFrames = 30;
                        if (animateIn < animateInFrames)
                        {
                            if (animateIn == 0)
                            {
                                AnimateIn(AnimationTypes.Big, 1f, 1f, 0f, false);
                            }
                            button.Disabled = DisabledValues.True;
                            animateIn += 1;
                        }
                        else if (button.Disabled != DisabledValues.False)
                        {
                            button.Disabled = DisabledValues.False;
                            button.Activated += Clicked;
                        }
                        // X eases from 0 to its ideal value, and Y eases from 96 below its ideal
                        // value back up to it, with BackEaseOut overshooting slightly.
                        Offset.Location = new Point((int)PennerDoubleAnimation.QuadEaseOut(animateIn, 0, idealOffset.X, animateInFrames),
                            96 + (int)PennerDoubleAnimation.BackEaseOut(animateIn, 0, -96, animateInFrames) + idealOffset.Y);
                        break;
                }
            }

            /// <summary>
            /// Clearing the root's selection takes focus off the buttons before the other options
            /// are dismissed.
            /// </summary>
            private void Clicked()
            {
                state = States.Selected;
                button.Selectable = false;
                Root.Unselect();

                playerOptions.OptionClicked(this);
            }

            /// <summary>
            /// The state switch in Update skips Dismissed, so a dismissed option stops moving while
            /// it animates out.
            /// </summary>
            public void Dismiss()
            {
                state = States.Dismissed;
                button.Selectable = false;
                AnimateOut(AnimationTypes.Big, 1f, 1f);
            }
        }
    }
}
