/*
 * Shows a panel for picking a child, either adopting an orphan from the orphanage's current
 * choices or choosing a successor among the player's children. BeginDialogue runs the keeper's
 * conversation, and where the player qualifies its end action calls OpenSelector, which asks open
 * roots to close and puts an Adoption panel in a new root. The panel builds one Child tile per
 * candidate beside shared stats, name, age and trait labels; a tile fills those labels when
 * selected. Pressing a tile opens a confirmation popup, after which Adopt routes to a naming
 * prompt or straight to ChooseSuccessor, all reading and changing the save data's orphanage and
 * player data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	class Adoption : UIElementBase
	{
		public enum Modes
		{
			Adopt,
			Successor
		}

		/// <summary>
		/// Read by each Child tile to pick popup wording and which path a confirmation takes.
		/// </summary>
		Modes mode;

		UILabel labelTrait1;
		UILabel labelTrait2;
		UILabel labelTrait3;
		UILabel labelAge;
		UILabel labelName;

		/// <summary>
		/// Set only when successor mode finds no children of the player but orphans exist; it makes
		/// Adopt go through Name, and Name rename the orphan and make it the successor instead of
		/// adopting it.
		/// </summary>
		bool chooseOrphanAsSuccessor;

		/// <summary>
		/// Minimum brass the player must hold before the selector can be reached.
		/// </summary>
		const int REQUIREMENT_BRASS = 500;

		NPCStats npcStats;

        /// <summary>
        /// Checks run in order, so a player below the brass requirement sees the locked
        /// conversation even when the family is also full; both refusals return without an end
        /// action, so no selector opens.
        /// </summary>
        public static void BeginDialogue(ScriptSimBase sim)
        {
			UIRoot root = UIManagerBase.Instance.AddNewRoot();
            root.BlurGameWorld = Blurer.Modes.Standard;

			if (GameStatePlayGame.player.BrassCount < REQUIREMENT_BRASS)
            {
				new DialogueConversation(root, sim, DialogueConversation.Modes.CustomGroup, "MrsFoster_Locked");
				return;
            }

			if (GameStatePlayGame.saveData.PlayerData.HasMaxKids())
			{
				new DialogueConversation(root, sim, DialogueConversation.Modes.CustomGroup, "MrsFoster_Full");
				return;
			}

			if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, sim.UniqueID))
            {
				DialogueConversation convo = new DialogueConversation(root, sim, DialogueConversation.Modes.CustomGroup, "MrsFoster_Intro");
				convo.SetEndAction(()=>OpenSelector(Modes.Adopt));
				// Recorded after the intro is created so the next visit takes the shorter return
				// conversation.
				GameStatePlayGame.player.AddKnownInfo(sim as ScriptSim_NPC, InfoType.NAME);
            }
			else
            {
				DialogueConversation convo = new DialogueConversation(root, sim, DialogueConversation.Modes.CustomSingle, "MrsFoster_Return");
				convo.SetEndAction(() => OpenSelector(Modes.Adopt));
			}
		}

		/// <summary>
		/// Called from a conversation's end action, so the conversation's root may still exist; it
		/// is asked to close before the selector's root is added.
		/// </summary>
		public static void OpenSelector(Modes mode)
        {
			if (UIManagerBase.Instance.HasCurrentRootOrRootToAdd)
            {
				UIManagerBase.Instance.RequestCloseAllRoots();
            }

			UIRoot root = UIManagerBase.Instance.AddNewRoot();

			new Adoption(root, mode);
        }

		private Adoption(UIElementBase parent, Modes mode) : base(parent, new Rectangle(0,0, 380, 240))
		{
			Align(Aligns.center);

			this.mode = mode;

			// Adopt mode can always be cancelled; successor mode offers no close button or
			// click-outside unless there are no candidates, forcing a choice.
			if (mode == Modes.Adopt)
            {
				UI_ControlHint cancelBtn =
					new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Cancel", UIManagerBase.Actions.Close);
				(cancelBtn as UIElementBase).Activated += Root.Manager.RequestCloseRoot;
				Root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
			}

			var slice = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, 0, Offset.Width, Offset.Height));
			slice.AddShadow();

			string titleText = mode == Modes.Adopt ? "UI_Adoption_Title" : "UI_Successor_Title";

			// Choices is built on first use; it must exist even in successor mode because the
			// empty-list fallback below reads its count.
			if (GameStatePlayGame.saveData.orphanage.Choices == null)
            {
				GameStatePlayGame.saveData.orphanage.UpdateChoices();
            }

			List<PlayerChild> children = mode == Modes.Adopt ? GameStatePlayGame.saveData.orphanage.Choices : GameStatePlayGame.saveData.PlayerData.Children;

			// Example: successor mode with no children and three orphans lists the three orphans
			// under the no-children title and sets chooseOrphanAsSuccessor.
			if (children.Count == 0)
            {
				if (GameStatePlayGame.saveData.orphanage.Choices.Count > 0)
                {
					children = GameStatePlayGame.saveData.orphanage.Choices;
					titleText = "UI_Successor_Title_NoChildren";
					chooseOrphanAsSuccessor = true;
				}
				else
                {
					// With no candidates at all, successor mode would otherwise have no way out,
					// so the cancel button and click-outside close skipped earlier are added here;
					// adopt mode already has them.
					BaseGame.AddBanner("No children available", Color.Red);
					if (mode == Modes.Successor)
					{
						UI_ControlHint cancelBtn =
							new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Cancel", UIManagerBase.Actions.Close);
						(cancelBtn as UIElementBase).Activated += Root.Manager.RequestCloseRoot;
						Root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
					}
                }
            }

			var title = new UILabel(slice, TextManager.Get(titleText), new Point(0, 8)) as UIElementBase;
			title.Align(Aligns.top);
            
			// Tiles sit 64 apart around the centre: x = (count - 1) * -32 + i * 64, so three
			// children land at -64, 0 and 64.
			for (int i = 0; i < children.Count; i++)
            {
				var sim = children[i].GetSimToDraw();
				sim.Name = children[i].Name;
				sim.UniqueID = -1;
				sim.child = children[i];
				sim.stats = children[i].stats;
				// The sim takes the child's stats object and initialises it against itself before
				// its age is worked out from the current day, season and year.
				sim.stats.Init(sim);
				sim.Age = children[i].DOB.GetCurrentAgeInYears(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, GameStatePlayGame.CURRENT_YEAR);
				new Child(slice,
					this,
					new Point((children.Count - 1) * -32 + i * 64, 32),
					sim,
					i);
			}

			var statsFrame = new UINineSlice(slice, UINineSlice.Types.Paper_Central, new Rectangle(-16, 112, 250, 112));
			statsFrame.Align(Aligns.bottom);
			npcStats = new NPCStats(
				statsFrame,
				16, 16, statsFrame.Offset.Width - 16, 16);

			var ageNameFrame = new UINineSlice(slice,
				UINineSlice.Types.Paper_Central,
				new Rectangle(16, 112, 98, 112))
				.Align(Aligns.left);
			var ageLabel = new UILabel(
				ageNameFrame,
				TextManager.Get("UI_Stats_Age"),
				new Point(16, 24)
				);

			// These labels start empty and are filled by Child.Update whenever a tile becomes
			// selected.
			labelAge = new UILabel(
				ageNameFrame,
				"",
				new Point(-16, 24), 
				UILabel.TextHAlignments.Right).Align(Aligns.right) as UILabel;
			labelName = new UILabel(
				ageNameFrame,
				"",
				new Point(0, 8)).Align(Aligns.top) as UILabel;

			labelTrait1 = new UILabel(ageNameFrame,
				"",
				new Point(0, 48)).Align(Aligns.top) as UILabel;

			labelTrait2 = new UILabel(ageNameFrame,
				"",
				new Point(0, 64)).Align(Aligns.top) as UILabel;

			labelTrait3 = new UILabel(ageNameFrame,
				"",
				new Point(0, 80)).Align(Aligns.top) as UILabel;
		}

		/// <summary>
		/// One pressable tile per candidate, holding a drawable sim linked to its PlayerChild.
		/// </summary>
		class Child : UIElementBase
		{
			/// <summary>
			/// Position in the displayed list; after an adoption it removes the same entry from the
			/// orphanage's choices.
			/// </summary>
			int childIndex;
			Adoption adoption;
			ScriptSim_NPC sim;
			UIFeature_Pressable pressable;

			/// <summary>
			/// The tile's visual panel, moved into the confirmation popup while it is open and
			/// moved back afterwards.
			/// </summary>
			UIElementBase slice;

			public Child(UIElementBase parent, Adoption adoption, Point offset, ScriptSimBase npc, int childIndex) : base(parent, new Rectangle(offset.X, offset.Y, 48, 64), true)
			{
				Align(Aligns.top);

				this.childIndex = childIndex;
				this.adoption = adoption;
				sim = npc as ScriptSim_NPC;

				ShowCursorForMouse = true;

				slice = new UINineSlice(this, UINineSlice.Types.NoticeBoard_Paper_Event, new Rectangle(0, 0, Offset.Width, Offset.Height));
				new UISim(
					slice,
					npc,
					new Point(0,4));
				pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Activate1, clicked: AskAdopt)) as UIFeature_Pressable;
			}

            protected override void Update()
            {
				// Drops the panel by one pixel while highlighted.
				slice.Offset.Y = pressable.State == UIFeature_Pressable.States.Highlight ? 1 : 0;

                // Copies this child's stats, age, name and first three permanent traits into the
                // parent's shared labels.
                if (JustSelected)
                {
					adoption.npcStats.SetSim(sim, true, sim.GetCurrentAge(), false);
					adoption.labelAge.SetText(StringCache.Get(sim.GetCurrentAge()),false);
					adoption.labelName.SetText(sim.DisplayName, false);
					adoption.labelTrait1.SetText(StringCache.GetTraitTag((int)sim.child.permtraits[0]), false);
					adoption.labelTrait2.SetText(StringCache.GetTraitTag((int)sim.child.permtraits[1]), false);
					adoption.labelTrait3.SetText(StringCache.GetTraitTag((int)sim.child.permtraits[2]), false);
				}
            }

            /// <summary>
            /// Opens a confirmation popup in a new root and moves this tile's panel into it,
            /// centred and raised 64 pixels, with a translate animation.
            /// </summary>
            void AskAdopt()
			{
				UIRoot newRoot = Manager.AddNewRoot();
				newRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;

				var popup = new PopUpBoxPrefab(
					newRoot,
					adoption.mode == Modes.Adopt ? "UI_Adoption_AskAdopt": "UI_Successor_AskChoose",
					UIRoot.ClickOutsideActions.Close,
					true,
					UINineSlice.Types.Message_Generic,
					320,
					sim.DisplayName);

				popup.AddButton(
					adoption.mode == Modes.Adopt ? "UI_Adoption_AdoptAction" : "UI_Choose",
					Adopt ,
					UIManagerBase.Actions.Activate1, 
					96);

                popup.AddCancelButton("UI_Cancel");

				slice.SetParent(popup);

				slice.Align(Aligns.center);
				slice.NudgeOffset = new Point(0, -64);
				slice.AnimateIn(AnimationTypes.Translate, 1,1,0,false);
			}

            /// <summary>
            /// When control returns from the popup's root, the panel is reparented to this tile
            /// only if it was moved, then realigned and animated back.
            /// </summary>
            protected override void ReturnFromDeeperRootB()
            {
                if (slice.Parent != this)
                {
					slice.SetParent(this);
					slice.NudgeOffset = new Point(0, 0);
					slice.Align(Aligns.left);
					slice.UpdatePosition();
					slice.AnimateIn(AnimationTypes.Translate, 2f, 1f, 0f, false);
                }
            }

            /// <summary>
            /// Adopt mode and orphan-as-successor both need a name first; only successor mode with
            /// the player's own children skips straight to ChooseSuccessor.
            /// </summary>
            void Adopt()
			{
				if (adoption.mode == Modes.Adopt)
				{
					Name();
					return;
				}

				if (adoption.chooseOrphanAsSuccessor)
                {
					Name();
					return;
                }

				ChooseSuccessor();
			}

			private void ChooseSuccessor()
            {
				// The current family tree is recorded before the player is replaced with the
				// chosen child.
				GameStatePlayGame.saveData.PlayerData.RecordFamilyTree();
				GameStatePlayGame.saveData.PlayerData.SetPlayerBasedOnChild(sim.child);

				Manager.RequestCloseAllRoots();
			}

			void Name()
			{
				// The prompt is pre-filled with the sim's display name, and the callback receives
				// the entered text.
				PopUpBoxPrefab.PopUpTextInput(TextManager.Get("UI_Adoption_NameText"), sim.DisplayName, sim, 192, "UI_Accept", delegate (string text)
				{
                    // Orphan successor path: renames the child and makes it the player without
                    // adopting it or removing it from the orphanage's choices.
                    if (adoption.chooseOrphanAsSuccessor)
                    {
						sim.child.Name = text;
						ChooseSuccessor();
						return;
                    }

					GameStatePlayGame.saveData.PlayerData.SetupForChild(sim.child, text);

					// childIndex matches Choices here because in adopt mode the displayed list is
					// Choices itself and the orphan path has already returned.
					GameStatePlayGame.saveData.orphanage.Choices.RemoveAt(childIndex);

					GameStatePlayGame.StartCutscene("AdoptionInLevel");

					Manager.RequestCloseAllRoots();
				}, true);
			}
		}
	}
}
