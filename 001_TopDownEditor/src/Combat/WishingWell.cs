/*
 * A wishing well room where the player may spend brass on a random reward. It disables every node
 * except the two pet nodes and the player's middle node, and it ignores all hits. Update runs a
 * small state machine. Once the player has reached its target, it opens a dialogue offering wishes
 * at 5, 20 or 50 brass, or a skip. Choosing a wish takes the brass, rolls the reward and waits for
 * the UI to close. The splash then plays once StateCounter reaches 60, and 60 counts after it ends
 * the reward is given and the player's victory is set. Skipping closes the dialogue and sets
 * victory at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
    class WishingWell : Character
    {
        /// <summary>
        /// SelectAmount has no case in Update: the well waits there until MakeWish runs, and stays
        /// there after Cancel.
        /// </summary>
        enum WellStates { Wait, SelectAmount, WaitForUI, Throw, Reward, Finished};
        WellStates wellStates = WellStates.Wait;

        /// <summary>
        /// Brass prices of the three wish tiers; OpenUI shows them and MakeWish charges them.
        /// </summary>
        const int COST_LOW = 5;
        const int COST_MED = 20;
        const int COST_HIGH = 50;

        CharacterNode.Locations target;
        UIRoot overlayRoot;
        UI_ControlHint wishButton;
        UINumberInput numberInput;
        /// <summary>
        /// Set by MakeWish; its key picks the sound and the reward text, and its value may carry an
        /// item.
        /// </summary>
        KeyValuePair<WishingWellRewardType, WishingWellDrop> drop;
        DialogueConversation box;

        /// <summary>
        /// Reward types that play the jackpot sound; GreatTypes play the great sound and all others
        /// the good sound.
        /// </summary>
        static readonly WishingWellRewardType[] JackpotTypes = new WishingWellRewardType[]
        {
            WishingWellRewardType.JackpotOnDungeonClear,
        };
        static readonly WishingWellRewardType[] GreatTypes = new WishingWellRewardType[]
        {
            WishingWellRewardType.BowTempLevel, WishingWellRewardType.StrengthUp, WishingWellRewardType.StatsUp,
            WishingWellRewardType.SwordTempLevel, WishingWellRewardType.DoubleDamageNextBattle,
        };

        public WishingWell(Combat combat, CharacterNode.Locations location) : base(Categories.Puzzle, CombatEntityType.FireStatue, combat, location, 128)
        {
            SpriteGroup = "Combat/Puzzles/WishingWell";
            Sprite = new NewSprite(2).SetOrigin(new Vector2(56, 96));
            Sprite.SetAnimation(SpriteGroup, "well_idle", false);
            Sprite_Hit = new NewSprite(2);

            combat.BanBagDrop = true;
            config.AlwaysReachedTarget = true;
            config.CanChangeNodes = false;

            foreach(CharacterNode node in combat.allNodes)
            {
                if (node.Location != CharacterNode.Locations.PetBottom && node.Location != CharacterNode.Locations.PetTop
                    && node.Location != CharacterNode.Locations.PlayerMiddle)
                {
                    node.Disabled = CharacterNode.DisabledModes.Disabled;
                }
            }

            IsEnemy = false;
        }

        public override void DoMove() { }

        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type,
            Character byChar = null,
            TopDownEditor.Combat.Items.Item byItem = null,
            HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            return CombatHitTypes.Miss;
        }

        protected override string GetAnimation(Animations name) { return "well_idle"; }

        void OpenUI()
        {
            box = DialogueConversation.Begin(null, DialogueConversation.Modes.CustomSingle, "UI_Combat_Minigame_Well", null, null, true);
            // Each option calls MakeWish with its tier; the flag after the button is true when the
            // player has less brass than that tier's cost.
            box.AddOption("UI_BrassNumber", () => { MakeWish(CombatData.WishingWellValue.Low); }, DialogueConversation.OptionButtons.Accept, GameStatePlayGame.player.BrassCount < COST_LOW, StringCache.Get(COST_LOW), false);
            box.AddOption("UI_BrassNumber", () => { MakeWish(CombatData.WishingWellValue.Medium); }, DialogueConversation.OptionButtons.AltAccept, GameStatePlayGame.player.BrassCount < COST_MED, StringCache.Get(COST_MED), false);
            box.AddOption("UI_BrassNumber", () => { MakeWish(CombatData.WishingWellValue.High); }, DialogueConversation.OptionButtons.Other, GameStatePlayGame.player.BrassCount < COST_HIGH, StringCache.Get(COST_HIGH), false);
            box.AddOption("UI_Skip", Cancel, DialogueConversation.OptionButtons.Cancel, false);
            box.Root.IsPausingTime = false;
            NewUI.BrassDisplay.CreateTopMiddle(box.Root);
        }

        void Cancel()
        {
            UIManagerBase.Instance.RequestCloseRoot();
            Combat.Player.SetVictory(true);
        }

        void MakeWish(CombatData.WishingWellValue value)
        {
            // Does nothing unless the well's own dialogue is the current UI root.
            if (UIManagerBase.Instance.CurrentRoot != box.Root)
            {
                return;
            }

            // The chosen tier's cost is handed to ChangeBrass as a negative change, so it is
            // taken off the player's brass.
            GameStatePlayGame.player.ChangeBrass(-(value == CombatData.WishingWellValue.High ? COST_HIGH : value == CombatData.WishingWellValue.Medium ? COST_MED : COST_LOW));

            // The reward is rolled for the chosen tier right after paying; closing the root lets
            // WaitForUI move on once no UI is active.
            drop = CombatGenerator.WishingWellReward(value);

            UIManagerBase.Instance.RequestCloseRoot();
            SetWellState(WellStates.WaitForUI);
        }

        private void SetWellState(WellStates state)
        {
            wellStates = state;
            // Restarting the counter on every state change is what the Throw and Reward timings
            // count from.
            StateCounter = 0;
        }

        protected override void UpdateEvenWhenDisabled()
        {
            if (wishButton != null)
            {
                // The wish button is enabled only while the number input holds a positive value.
                wishButton.Disabled = (numberInput.Value() > 0 ? UIElementBase.DisabledValues.None : UIElementBase.DisabledValues.PinDisabled);
            }
        }

        protected override void Update()
        {
            // The well sits 80 right of and 80 above its node's base position.
            Position = Node.BasePosition + new Vector2(80, -80);

            switch (wellStates)
            {
                case WellStates.Wait:
                    // The dialogue opens only once the player has arrived and has not already won.
                    if (Combat.Player.Victory || !Combat.Player.ReachedTarget)
                    {
                        break;
                    }
                    OpenUI();
                    SetWellState(WellStates.SelectAmount);
                    break;
                case WellStates.WaitForUI:
                    if (UIManagerBase.Instance.IsUIActive)
                    {
                        break;
                    }
                    SetWellState(WellStates.Throw);
                    break;
                case WellStates.Throw:
                    // The splash starts exactly at StateCounter 60; after that its sound plays on
                    // frame 1, and the end of the animation leads to Reward.
                    if (StateCounter == 60)
                    {
                        Sprite.SetAnimation(SpriteGroup, "well_splash", false);
                    }

                    if (StateCounter > 60)
                    {
                        if (Sprite.AnimationHitFrame(1))
                        {
                            SoundManager.PlaySound("Combat_WishingWell_Splash");
                        }
                        if (Sprite.AnimationEnded())
                        {
                            SetWellState(WellStates.Reward);
                        }
                    }
                    break;
                case WellStates.Reward:
                    if (StateCounter == 60)
                    {
                        // At StateCounter 60 any item is given, followed by the tier sound and the
                        // reward text keyed by "WishingWellReward_" plus the type's name, e.g.
                        // WishingWellReward_StrengthUp.
                        if (drop.Value.Item.HasValue)
                        {
                            Combat.Player.Items.Add(new PickupableObject(drop.Value.Item.Value));
                        }

                        if(JackpotTypes.Contains(drop.Key))
                        {
                            SoundManager.Play("Combat_WishingWell_Jackpot");
                        }
                        else if(GreatTypes.Contains(drop.Key))
                        {
                            SoundManager.Play("Combat_WishingWell_Great");
                        }
                        else
                        {
                            SoundManager.Play("Combat_WishingWell_Good");
                        }

                        NewUI.PopUpBoxPrefab.PopUpSimpleText("WishingWellReward_" + drop.Key);

                        // Finished has no case, so the well stays idle for the rest of the room.
                        SetWellState(WellStates.Finished);
                        Combat.Player.SetVictory(true);
                    }
                    break;
            }
        }
    }
}
