/*
 * Runs the apothecary customer dialogue. The constructor tags its UI root so static helpers can
 * find it, then builds a conversation that lists the order's symptoms and offers four choices:
 * make a cure, check storage, give a placebo, or dismiss. The first two open an Apothecary screen
 * on a new root and hide the conversation. Update shows it again once this root is current: it
 * repeats the symptoms if the order is still unaccepted, or speaks the completion reaction
 * otherwise. Placebo and Dismiss set the reply text and request the root's closure when the
 * conversation ends.
 */
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewUI;
using System.Text;

namespace TopDownEditor.NewUI.Apothecary
{
    class CustomerChat : UIElementBase
    {
        /// <summary>
        /// Stored on Root.Tag and matched by IsCurrentRoot and GetCurrentChat to recognise this
        /// screen's root.
        /// </summary>
        public const string TAG = "ApothCustomerChat";
        DialogueConversation conversation;
        CustomerOrder customerOrder;
        Shop shop;
        ScriptSimBase sim;

        public struct Symptoms
        {
            string first;
            string second;
            string third;
            string combined;
            /// <summary>
            /// Joins the three parts into one phrase, e.g. "cough", "fever" and "rash" give "cough,
            /// fever and rash".
            /// </summary>
            public Symptoms(string first, string second, string third)
            {
                this.first = first;
                this.second = second;
                this.third = third;
                combined = $"{first}, {second} and {third}";
            }
        }

        public static bool IsCurrentRoot()
        {
            return UIManagerBase.Instance.CurrentRoot?.Tag == TAG;
        }

        protected override void DisabledUpdate()
        {

        }

        /// <summary>
        /// Returns the CustomerChat under the first root tagged TAG, or null when no root carries
        /// that tag.
        /// </summary>
        public static CustomerChat GetCurrentChat()
        {
            foreach (UIRoot root in UIManagerBase.Instance.Roots)
            {
                if (root.Tag == TAG)
                {
                    return (CustomerChat)root.FindChildRecursive(typeof(CustomerChat));
                }
            }
            return null;
        }

        public CustomerChat(UIElementBase parent, Shop shop, CustomerOrder order, ScriptSimBase sim) : base(parent, selectable: false)
        {
            Root.Tag = TAG;
            this.shop = shop;

            conversation = new DialogueConversation(
                this,
                sim,
                DialogueConversation.Modes.CustomSingle);

            // say main part of dialogue
            customerOrder = order;
            // Must be assigned before SayMain, whose option callbacks pass this sim to the
            // Apothecary screen.
            this.sim = sim;
            SayMain(true);
        }

        /// <summary>
        /// fullIntro prefixes the NPC intro line; repeat visits pass false and only restate the
        /// symptoms.
        /// </summary>
        void SayMain(bool fullIntro)
        {
            StringBuilder builder = new StringBuilder();
            if (fullIntro)
            {
                builder.Append(TextManager.Get("UI_Apothecary_NPCIntro"));
                builder.Append(" ");
            }
            for (int i = 0; i < customerOrder.GetSymptomCount(); i++)
            {
                builder.Append(customerOrder.GetNPCSymptomChat(i, GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, GameStatePlayGame.GetCurrentMapID())));
                // Adds a space between symptom lines but not after the last, so three symptoms
                // give "a b c".
                if (i < customerOrder.GetSymptomCount() - 1)
                {
                    builder.Append(" ");
                }
            }
            conversation.SetText_FullText(builder.ToString());

            // stock options
            conversation.AddOption("ApothCustomerMakeCure", () =>
            {
                new Apothecary(
                    Manager.AddNewRoot(),
                    sim as ScriptSim_NPC,
                    Stations.Recipes,
                    null
                    );
                // Hiding the conversation lets Update detect the return to this root and show it
                // again.
                conversation.Visible = false;
            }, DialogueConversation.OptionButtons.Accept);

            conversation.AddOption("ApothCustomerCheckStored", () =>
            {
                new Apothecary(
                    Manager.AddNewRoot(),
                    sim as ScriptSim_NPC,
                    Stations.Storage,
                    null
                    );
                conversation.Visible = false;
            }, optionButton: DialogueConversation.OptionButtons.AltAccept);

            conversation.AddOption("UI_Apothecary_Placebo", Placebo, DialogueConversation.OptionButtons.Other);

            conversation.AddOption("ApothCustomerDismiss", Dismiss, DialogueConversation.OptionButtons.Cancel);
        }

        public override void InitAfterHierachyCreated()
        {
            Root.BlurGameWorld = MonoProtoFramework.Blurer.Modes.Standard;
        }

        protected override void Update()
        {
            // Runs only after returning from the Apothecary screen, because that screen's option
            // hid the conversation.
            if (Root.IsCurrentRootOrOverlay && !conversation.Visible)
            {
                conversation.Visible = true;
                if (customerOrder.Accepted == false)
                {
                    SayMain(false);
                }
                else
                {
                    conversation.SetText_FullText(TextManager.Get(customerOrder.OnCompleteReactionTag));
                    // Marks that the customer has already given the reaction to the completed
                    // order.
                    customerOrder.HasResponded = true;
                }
            }
        }

        protected override CloseStates ReadyToCloseB()
        {
            // Refuses to close while another root is also waiting to close.
            if (Manager.AwaitCloseRoots > 1)
            {
                return CloseStates.Deny;
            }
            return CloseStates.Clear;
        }

        public void Placebo()
        {
            // Without a current order, no reaction is set, but the close still happens when the
            // conversation ends.
            if (shop.ShopData?.currentlyServingOrder != null)
            {
                shop.HandlePlacebo(shop.ShopData?.currentlyServingOrder);

                conversation.SetText_FullText(
                    TextManager.Get(shop.ShopData.currentlyServingOrder.OnCompleteReactionTag));
            }

            conversation.SetEndAction(() => { Manager.RequestCloseRoot(); });
        }

        void Dismiss()
        {
            // Looks the apothecary shop up again from save data for the current map instead of
            // using the shop field.
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, GameStatePlayGame.GetCurrentMapID());
            if (shop?.ShopData?.currentlyServingOrder != null)
            {
                shop.ShopData.currentlyServingOrder.Declined = true;
            }

            conversation.SetText_FullText(
                TextManager.Get("ApothCustomerTryElsewhere"));

            conversation.SetEndAction(() =>
            {
                Manager.RequestCloseRoot();
            });
        }
    }
}
