/*
 * Shows one required item as a circle, an icon and a progress label, for either a skill's item
 * list or an NPC's item request. The SetItem overload picks the mode: the skill one stores tree,
 * skill and line, the request one stores the ItemRequest. UpdateQuantityLabels works out current
 * and required amounts for whichever mode is set, switches the circle sprite and shows a check
 * mark or "current/required", returning whether the requirement is met.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
    class SkillRequiredItem : UIElementBase
    {
        SkillLine skillLine;

        UISprite circleSprite;

        public UIPickupableObject Pickupable { get; private set; }
        public UILabel Quantity { get; private set; }
        public ItemRequest ItemRequest { get; private set; }

        int skillTreeId;
        int skillId;

        public SkillRequiredItem(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset, new Point(40, 38)), false)
        {
            circleSprite = new UISprite(this, "UI/Skills", "circle", Point.Zero);

            Pickupable = (new UIPickupableObject(this, null, false)
            {
                DrawQuantity = UIPickupableObject.NumberModes.None,
            }).Align(Aligns.Center) as UIPickupableObject;
            Pickupable.Offset.X = -3;


            Quantity = (new UILabel(this, "", new Point(-3, 10),
                UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top)).Align(Aligns.BottomCenter) as UILabel;
            Quantity.LockColorToWhite = true;
        }

        public void SetItem(int skillTreeId, int skillId, SkillLine skillLine, PickupableObject obj)
        {
            this.skillTreeId = skillTreeId;
            this.skillId = skillId;
            this.skillLine = skillLine;

            Pickupable.Visible = true;
            Quantity.Visible = true;

            Pickupable.PickupableObject = obj;
            Pickupable.MaximiseStars();
            // Offset.X / 10 is integer division before the cast, so a marker at X = 45 gets 4,
            // staggering markers from left to right.
            Pickupable.AnimateIn(AnimationTypes.Drop, 2f, 1f, (float)(Offset.X / 10));
            UpdateQuantityLabels();
        }

        public void SetItem(ItemRequest itemRequest, ScriptSim_NPC sim)
        {
            ItemRequest = itemRequest;

            Pickupable.Visible = true;
            Quantity.Visible = true;

            // Cooking requests hide the icon and build no item object; only the label shows.
            if (ItemRequest.CookingRequestType != null)
            {
                Pickupable.Visible = false;
            }
            else
            {
                Pickupable.PickupableObject = new PickupableObject((ItemLookup)itemRequest.UID);
                Pickupable.PickupableObject.StarRating = ItemRequest.StarRating;
            }

            Pickupable.MaximiseStars();
            Pickupable.AnimateIn(AnimationTypes.Drop, 2f, 1f, (float)(Offset.X / 10));
            UpdateQuantityLabels(sim);
        }

        /// <summary>
        /// Clears both modes, so UpdateQuantityLabels then treats the marker as empty.
        /// </summary>
        public void UnsetItem()
        {
            Pickupable.Visible = false;
            Pickupable.PickupableObject = null;
            ItemRequest = null;
            Quantity.Visible = false;
        }

        /// <summary>
        /// An empty marker returns true, so it never holds back a caller that needs every marker
        /// satisfied.
        /// </summary>
        public bool UpdateQuantityLabels(ScriptSim_NPC sim = null, GameTask relatedTask = null)
        {
            if (Pickupable.PickupableObject == null && ItemRequest == null)
            {
                return true;
            }

            int currentQty = 0;
            int reqQty = 0;

            if (ItemRequest != null)
            {
                reqQty = ItemRequest.Count;
                // Once the NPC no longer waits for this item it shows as fully given; a completed
                // related task or noticeboard task does the same.
                if (sim.WaitingForItem(ItemRequest.UID))
                {
                    currentQty = ItemRequest.Given;
                }
                else
                {
                    currentQty = reqQty;
                }

                if (relatedTask?.IsCompleted == true || relatedTask?.noticeboardTask?.Completed == true)
                {
                    currentQty = reqQty;
                }
            }
            else
            {
                // Standard skills
                currentQty = GameStatePlayGame.saveData.PlayerData.NewSkillsData.GetItemCurrentQuantity(skillTreeId, skillId, (int)Pickupable.PickupableObject.UniqueID);
                reqQty = skillLine.GetItemRequiredQuantity(Pickupable.PickupableObject.UniqueID);
            }

            // Example: 2 given of 5 keeps the plain circle, shows "2/5" and returns false; 5 or
            // more switches to the complete circle, shows the check mark and returns true.
            circleSprite.SetSprite("UI/Skills", currentQty >= reqQty ? "circle_complete" : "circle");

            if (currentQty >= reqQty)
            {
                Quantity.SetText(LabelHelper.CHECKMARK);
                return true;
            }
            Quantity.SetText(string.Format("{0}/{1}", currentQty, reqQty));
            return false;
        }
    }
}
