/*
 * One pressable slot of a skill tree, showing the skill's icon and, once earned, a stone. Each
 * frame Update recomputes availability from the tree's master and the completion of earlier slots
 * in SkillCase.SkillSlots, and marks the slot complete when the player already owns the reward
 * skill or item. Icon frames come from one sheet where every tree owns a block of seven rows
 * picked through IconOrder; the row within the block shows the raise animation, hover and
 * completion. A click on an available, incomplete slot is passed to SkillCase.SelectSkill.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Screens
{
    class SkillSlot : UIElementBase
    {
        /// <summary>
        /// Indexed by skill tree ID; the value times 7 is that tree's first icon row, so tree 1
        /// maps to 6 and starts at row 42.
        /// </summary>
        public static readonly int[] IconOrder = new int[] { 7, 6, 0, 5, 1, 2, 4, 3 };
        /// <summary>
        /// Rows added on top of the base row, rising 0.1 a frame up to 3; its integer part steps
        /// the icon through rows +0 to +3.
        /// </summary>
        float animateBackIcon;

        UISprite slot;
        UISprite stone;
        UISprite backIcon;
        UISprite stoneIcon;


        /// <summary>
        /// Count of item IDs in the skill line, or 0 when the tree has no line at this index.
        /// </summary>
        public int itemCount
        {
            get
            {
                if (SkillLine != null)
                {
                    return SkillLine.ItemIDs.Count;
                }
                return 0;
            }
        }
        public SkillLine SkillLine { get; private set; }
        public int SkillId { get; private set; }
        public int SkillTreeId { get; private set; }
        public bool Available { get; private set; }
        public bool Complete { get; private set; }
        public SkillCase SkillCase { get; private set; }

        UIFeature_Pressable pressable;

        public SkillSlot(UIElementBase parent, SkillCase skillCase, int skill, Point offset) : base(parent, new Rectangle(offset, new Point(42, 42)), true)
        {
            SkillCase = skillCase;
            SkillId = skill;
            SkillTreeId = (int)skillCase.SkillTree;

            slot = new UISprite(this, "UI/Skills", "slot", new Point(1, 1));
            backIcon = (new UISprite(slot, "UI/Skills", "icons", Point.Zero)).Align(Aligns.Center) as UISprite;
            backIcon.Sprite.SliceBordered(8, 56);
            backIcon.Sprite.CurrentSliceX = skill;
            backIcon.Sprite.CurrentSliceY = IconOrder[SkillTreeId] * 7;

            var skillLines = SkillTreeManager.SkillTreesLookup[(int)skillCase.SkillTree].skillLines;

            // An index past the tree's line count leaves SkillLine null, so the slot can never
            // become complete.
            if (skill < skillLines.Count)
            {
                SkillLine = skillLines[skill];
            }

            pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Confirm), true) as UIFeature_Pressable;
            pressable.Clicked += Clicked;
            pressable.StateChanged += StateChanged;

            SetAvailable(true);
        }

        void Clicked()
        {
            if (Parent.Visible && Available && !Complete)
            {
                SkillCase.SelectSkill(this);
                SoundManager.PlaySound("UI-ButtonUp");
            }
        }

        void StateChanged()
        {
            if (!Available || Complete)
            {
                return;
            }

            var newState = pressable.State;
            if (newState == UIFeature_Pressable.States.Down)
            {
                SoundManager.PlaySound("UI-ButtonDown");
            }
        }

        /// <summary>
        /// Unlocks in tiers once the master's name is known: skill 0 at once, 1 and 2 after slot 0,
        /// 3 to 5 after slots 1 and 2, 6 and 7 after slots 3, 4 and 5. IDs of 8 or more keep their
        /// previous value.
        /// </summary>
        void SetAvailable(bool fromConstructor)
        {
            var slots = SkillCase.SkillSlots;
            var charId = SkillTreeManager.SkillTreesLookup[SkillTreeId].CharacterID;

            // A master with character ID 43 is also gated by the ExplorerMasterUnlocked flag.
            if (charId == 43 && !GameStatePlayGame.saveData.PlayerData.ExplorerMasterUnlocked)
            {
                Available = false;
            }
            else if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, charId))
            {
                Available = false;
            }
            else if (SkillId == 0)
            {
                Available = true;
            }
            else if (SkillId < 3)
            {
                Available = slots[0].Complete;
            }
            else if (SkillId < 6)
            {
                Available = slots[1].Complete && slots[2].Complete;
            }
            else if (SkillId < 8)
            {
                Available = slots[3].Complete && slots[4].Complete && slots[5].Complete;
            }

            CreateStoneIfGot(true);

            // Slots available when built start at the fully raised icon; slots unlocked later
            // animate up from zero in Update.
            if (Available && fromConstructor)
            {
                animateBackIcon = 3f;
            }
        }

        protected override void Update()
        {
            SetAvailable(false);

            // True while the slot is hovered or pressed, available and its line is public; it
            // moves the icon one more row down.
            bool forCharacter = (pressable.State != UIFeature_Pressable.States.None && Available && SkillLine?.Public == true);

            // The icon drops one pixel while held down.
            backIcon.Offset.Y = backIcon.OriginalOffset.Y + (Available && pressable.State == UIFeature_Pressable.States.Down ? 1 : 0);
            backIcon.Sprite.CurrentSliceY = IconOrder[SkillTreeId] * 7;

            if (Available && Root.IsCurrentRootOrOverlay)
            {
                // Example for tree 1: base row 42, and once animateBackIcon reaches 3 the icon
                // sits at row 45, or 46 when forCharacter is true.
                animateBackIcon = Math.Min(3f, animateBackIcon + 0.1f);
                backIcon.Sprite.CurrentSliceY += (int)animateBackIcon + (forCharacter ? 1 : 0);
            }

            // Lines that are not public are tinted slate blue.
            backIcon.SetColor(SkillLine?.Public == true ? Color.White : Color.SlateBlue);

            if (Complete)
            {
                // The stone icon uses row +4 of the block, or +5 when forCharacter is true.
                stoneIcon.Sprite.CurrentSliceY = IconOrder[SkillTreeId] * 7 + 4 + (forCharacter ? 1 : 0);
            }
        }

        /// <summary>
        /// The reward is a skill the player must have or an item with a count above zero, chosen by
        /// GivesSkill. Nothing here clears Complete once set.
        /// </summary>
        public void CreateStoneIfGot(bool mustBeCurrentRoot)
        {
            if (Complete)
            {
                return;
            }
            if (SkillLine != null)
            {
                bool hasSkill = SkillLine.GivesSkill && GameStatePlayGame.player.HasSkill((SkillID)SkillLine.RewardUID);
                bool hasItem = !SkillLine.GivesSkill && GameStatePlayGame.player.Inventory.GetItemIDCount(SkillLine.RewardUID) > 0;

                if (hasSkill || hasItem)
                {
                    CreateStone(mustBeCurrentRoot);
                }
            }
        }

        void CreateStone(bool mustBeCurrentRoot)
        {
            // With mustBeCurrentRoot set, creation waits until this root is current or an overlay;
            // SetAvailable retries every frame.
            if (Complete || (mustBeCurrentRoot && !Root.IsCurrentRootOrOverlay))
            {
                return;
            }
            Complete = true;
            // Stone sheet row is the tree ID and column 3 is used.
            stone = (new UISprite(slot, "UI/Skills", "stones", new Point(0, -2))).Align(Aligns.Center) as UISprite;
            stone.Sprite.Slice(4, 8);
            stone.Sprite.CurrentSliceY = SkillTreeId;
            stone.Sprite.CurrentSliceX = 3;

            stoneIcon = (new UISprite(slot, "UI/Skills", "icons", new Point(0, 1))).Align(Aligns.Center) as UISprite;
            stoneIcon.Sprite.SliceBordered(8, 56);
            stoneIcon.Sprite.CurrentSliceX = SkillId;
            stoneIcon.Sprite.CurrentSliceY = IconOrder[SkillTreeId] * 7 + 4;
        }
    }
}
