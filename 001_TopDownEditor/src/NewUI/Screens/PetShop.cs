/*
 * Runs a pet shop for cats or dogs: Open sets a shared animal type and price, refuses to open when
 * the player already owns 3 of that type, and otherwise shows a row of cards for the pets on sale.
 * Clicking a card moves it into a confirmation popup; cancelling returns it to the row, and buying
 * places the pet beside the player, records ownership, charges brass, starts naming and removes
 * the card. The shop closes itself once no cards are left or the ownership limit is reached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using static MonoProtoFramework.NewUI.UIManagerBase;
using static MonoProtoFramework.NewUI.UIElementBase;
using Microsoft.Xna.Framework.Input;
using static MonoProtoFramework.NewUI.UIRoot;

namespace TopDownEditor.NewUI.Screens
{
    class PetShop : UIElementBase
    {
        /// <summary>
        /// Static price and type set by Open and read by every card and by Update, so only one
        /// shop's values are in effect at a time.
        /// </summary>
        static int AnimalCost = 10;
        static AnimalType currentType = AnimalType.Cat;

        public enum Types
        {
            Cat,
            Dog
        }

        /// <summary>
        /// Cats cost 10 and dogs 50. Returns false without building any UI when the limit of 3
        /// owned animals of that type is already reached.
        /// </summary>
        public static bool Open(Types type)
        {
            switch (type)
            {
                case Types.Cat:
                    currentType = AnimalType.Cat;
                    AnimalCost = 10;
                    break;
                case Types.Dog:
                    currentType = AnimalType.Dog;
                    AnimalCost = 50;
                    break;
            }

            if (SimManager.GetPlayerOwnedAnimalCount(currentType) >= 3)
            {
                return false;
            }
            else
            {
                var root = UIManagerBase.Instance.AddNewRoot(false, true, true, SoundSets.Standard, null);
                BrassDisplay.CreateNormalPosition(root);
                new PetShop(root, GameStatePlayGame.saveData.GetAvailablePets(currentType));

                return true;
            }
        }

        List<Card> cards;

        /// <summary>
        /// One card is created per pet passed in, all at the origin, then spread out by AlignCards.
        /// </summary>
        private PetShop(UIElementBase parent, List<ScriptSimBase> pets) : base(parent)
        {
            cards = new List<Card>();

            foreach (var pet in pets)
            {
                cards.Add(new Card(this, Point.Zero, pet, this));
            }

            AlignCards();

            var back = new UI_ControlHint(Root, Corners.TopLeft, "UI_Back", Actions.Cancel);
            back.Activated += Manager.RequestCloseAllRoots;
        }

        private void RemoveCard(Card card)
        {
            cards.Remove(card);
            AlignCards();
        }

        /// <summary>
        /// A clickable card showing one pet's name, price and sprite, holding a reference back to
        /// its shop so it can rejoin or leave the row.
        /// </summary>
        class Card : UIElementBase
        {
            ScriptSimBase sim;
            UISprite back;
            PetShop shop;

            public Card(UIElementBase parent, Point offset, ScriptSimBase sim, PetShop shop) : base(parent, new Rectangle(offset.X, offset.Y, 68, 102))
            {
                this.sim = sim;
                this.shop = shop;
                Align(Aligns.TopCenter);

                back = new UISprite(this, "UI/PetShop", "card");
                new TickerLabel(back, new Rectangle(0, 17, 56, 16), sim.Name, true, MonoProtoFramework.TextStyleEnum.White);

                new UILabel(back, StringCache.GetCost(AnimalCost), new Point(0, 69), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue, UILabel.WriteStyles.Normal, MonoProtoFramework.TextStyleEnum.White).Align(Aligns.TopCenter);
                new UISim(back, sim, Point.Zero, false, UISim.Types.FullSprite).Align(Aligns.TopCenter);

                var pressable = AddFeature(new UIFeature_Pressable(this, Actions.Left), true) as UIFeature_Pressable;
                // Pressing shifts the card background down one pixel, and releasing resets it to
                // zero.
                pressable.StateChanged += () => back.Offset.Y = pressable.State == UIFeature_Pressable.States.Pressed ? 1 : 0;
                pressable.Clicked += Buy;
            }

            private void Buy()
            {
                // The confirmation is built with the pet's display name as a text argument and a
                // Cancel button added after the Buy hint.
                var confirmation = PopUpBoxPrefab.PopUpSimpleText("UI_PetShop_BuyDesc", "UI_Buy", BuyAction, 0, ClickOutsideActions.Block, 180, sim.DisplayName);
                confirmation.DisplayPlayerBrass();
                confirmation.AddButton("UI_Cancel", BuyCancel, Actions.Cancel);

                // Without enough brass the Buy hint is permanently disabled, so the popup can
                // still only be cancelled.
                if (GameStatePlayGame.player.BrassCount < AnimalCost)
                {
                    confirmation.ControlHints[0].Disabled = DisabledValues.DisabledPermanent;
                }

                confirmation.ControlHints[0].SetText(TextManager.GetSub("UI_PetShop_Buy", StringCache.Get(AnimalCost), null));
                // The card is re-parented into the popup, disabled without fading and raised 64
                // pixels above its centre, then dropped in as a preview of the pet.
                SetParent(confirmation, false);
                Disabled = DisabledValues.DisabledNoFade;
                Offset.Location = new Point(0, -64);
                AnimateIn(AnimationTypes.Drop, 1, 1, 0);
            }

            private void BuyCancel()
            {
                // The card goes back into the shop and the row is realigned before the popup's
                // root is closed; it is then re-enabled and dropped back in.
                SetParent(shop, false);
                shop.AlignCards();
                Manager.RequestCloseRoot();
                Disabled = DisabledValues.Enabled;
                AnimateIn(AnimationTypes.Drop, 1, 1, 0);
            }

            /// <summary>
            /// Closes the current root, then places the pet 100 pixels to the right of the player
            /// on the current map, makes it follow, moves it from the sale list to owned animals
            /// and charges the price.
            /// </summary>
            private void BuyAction()
            {
                Manager.RequestCloseRoot();

                SimManager.SetSimToLevel(sim, GameStatePlayGame.GetCurrentMapID());
                sim.SetCurrentLocationAndDestination(new Point(GameStatePlayGame.player.MovementComp.Location.X + 100, GameStatePlayGame.player.MovementComp.Location.Center.Y));
                sim.SetupPlayerFarmStartLocation();
                sim.Personality.ToggleFollowOverride();
                GameStatePlayGame.saveData.RemovePetFromNPCSale(sim.UniqueID);
                GameStatePlayGame.saveData.PlayerData.SetOwnedAnimal(sim);
                GameStatePlayGame.player.ChangeBrass(-AnimalCost);
                // Naming is started for the last entry in the owned-animal list, which is the one
                // SetOwnedAnimal has just added.
                GameStatePlayGame.player.PrepForNameChange(GameStatePlayGame.saveData.PlayerData.Animals[GameStatePlayGame.saveData.PlayerData.Animals.Count - 1], sim, false);

                // Removing the card realigns the rest; once the list is empty, Update closes the
                // shop.
                shop.RemoveCard(this);
            }
        }

        /// <summary>
        /// Centres the row at 96-pixel spacing around zero: three cards sit at -96, 0 and 96, and
        /// two at -48 and 48.
        /// </summary>
        private void AlignCards()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                var x = (cards.Count - 1) * -48 + i * 96;
                cards[i].Offset.X = x;
                cards[i].Offset.Y = 0;
            }
        }

        /// <summary>
        /// Checked every frame, so the shop closes as soon as it runs out of pets or a purchase
        /// reaches the limit of 3 owned animals of the type.
        /// </summary>
        protected override void Update()
        {
            if (cards.Count == 0)
            {
                Manager.RequestCloseRoot();
            }

            if (SimManager.GetPlayerOwnedAnimalCount(currentType) >= 3)
            {
                Manager.RequestCloseRoot();
            }
        }
    }
}
