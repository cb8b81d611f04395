/*
 * Shows progress for a noticeboard task as stacked 58 pixel rows. Each row has a back sprite, an
 * avatar, a front sprite and a count label. Combo and counters tasks get one row; kill-enemies
 * tasks get one row per item. Update polls the task every fourth frame. When a count changes, it
 * rewrites the "done/needed" label and flashes that row's avatar until the next poll. Row i uses
 * index i in completionLabels and sprites, and in lastCompletions for kill rows.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.Combat.UI
{
	internal class Task : UIElementBase
	{
		private const string SpriteGroup = "Combat/UI/End";
		private const string SpriteGroupAvatars = "Combat/UI/End/Avatars";

		private GameTask task;
		private List<UILabel> completionLabels;
		private List<UISprite> sprites;
		/// <summary>
		/// Last count seen for a single-row combo or counters task. It starts at -1 so the first
		/// poll always writes the label for any count of zero or more.
		/// </summary>
		private int lastCompletion;
		/// <summary>
		/// Last remaining count for each kill row, in the same order as the task's items.
		/// </summary>
		private List<int> lastCompletions;
		private int flash;

		public Task(UIElementBase parent, GameTask task, int y)
			: base(parent, new Rectangle(-8, y, 64, 24), false)
		{
			this.task = task;
			this.lastCompletion = -1;
			completionLabels = new List<UILabel>();
			sprites = new List<UISprite>();
			lastCompletions = new List<int>();

			int y2 = 0;

			if(task.noticeboardTask is NoticeboardCombatComboTask || task.noticeboardTask is NoticeboardCombatCountersTask)
			{
				new UISprite(this, SpriteGroup, "enemy_back_task", new Point(0, y2)).Align(Aligns.TopCenter);
				// The same row layout serves both task types; only the avatar name differs.
				UISprite avatarSprite = new UISprite(this, SpriteGroupAvatars, task.noticeboardTask is NoticeboardCombatComboTask ? "combo" : "counter", new Point(0, y2)).Align(Aligns.TopCenter) as UISprite;
				UIElementBase foreArea = new UISprite(this, SpriteGroup, "enemy_fore_task", new Point(0, y2)).Align(Aligns.TopCenter);
				// The label sits 38 pixels down inside the front sprite and stays empty until the
				// first poll.
				completionLabels.Add(new UILabel(foreArea, "", new Point(0, 38), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Immediate, TextStyleEnum.BoldTextBlack, false).Align(Aligns.TopLeft) as UILabel);
				sprites.Add(avatarSprite);

				y2 += 58;
			}

			// This is a separate check rather than an else. Only kill rows add to lastCompletions.
			if(task.noticeboardTask is NoticeboardKillEnemiesTask)
			{
				NoticeboardKillEnemiesTask kill = (NoticeboardKillEnemiesTask)task.noticeboardTask;
				for(int i = 0; i < kill.Items.Count; i++)
				{
					new UISprite(this, SpriteGroup, "enemy_back_task", new Point(0, y2)).Align(Aligns.TopCenter);
					UISprite avatarSprite = new UISprite(this, SpriteGroupAvatars, EnemyCounter.spriteNames[kill.Items[i].EnemyType], new Point(0, y2)).Align(Aligns.TopCenter) as UISprite;
					// Enemy types listed in paletteSwaps have their avatar recoloured.
					if(EnemyCounter.paletteSwaps.ContainsKey(kill.Items[i].EnemyType))
					{
						avatarSprite.Sprite.PaletteSwap = new PaletteSwapInstance(EnemyCounter.paletteSwaps[kill.Items[i].EnemyType]);
						avatarSprite.Sprite.PaletteSwap.Set(0, 1);
					}
					UIElementBase foreArea = new UISprite(this, SpriteGroup, "enemy_fore_task", new Point(0, y2)).Align(Aligns.TopCenter);
					completionLabels.Add(new UILabel(foreArea, "", new Point(0, 38), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Immediate, TextStyleEnum.BoldTextBlack, false).Align(Aligns.TopLeft) as UILabel);
					sprites.Add(avatarSprite);
					lastCompletions.Add(-1);

					y2 += 58;
				}
			}

			// The height is the row count times 58, so three kill items give 174. A task of no
			// listed type gives 0.
			Offset.Height = y2;
		}

		protected override void Update()
		{
			// Avatars are cleared before each comparison, so a flash set here lasts until the next
			// poll four frames later.
			if(Root.Frames % 4 == 0)
			{
				if(task.noticeboardTask is NoticeboardKillEnemiesTask)
				{
					NoticeboardKillEnemiesTask kill = (NoticeboardKillEnemiesTask)task.noticeboardTask;
					for(int i = 0; i < kill.Items.Count; i++)
					{
						sprites[i].Sprite.SolidColor = false;
						KillEnemiesTaskItem item = kill.Items[i];
						if(lastCompletions[i] != item.Remaining)
						{
							lastCompletions[i] = item.Remaining;
							// The label shows kills done, Max minus Remaining. With Max 5 and
							// Remaining 2 it reads "3/5".
							completionLabels[i].SetText(string.Format("{0}/{1}", item.Max - item.Remaining, item.Max), false);

							sprites[i].Sprite.SolidColor = true;
						}
					}
				}

				if(task.noticeboardTask is NoticeboardCombatCountersTask)
				{
					sprites[0].Sprite.SolidColor = false;
					NoticeboardCombatCountersTask counter = (NoticeboardCombatCountersTask)task.noticeboardTask;
					// Counters and combo tasks share lastCompletion and row 0, since a task
					// matches only one of these types.
					if(counter.CurrentCounters != lastCompletion)
					{
						lastCompletion = counter.CurrentCounters;
						completionLabels[0].SetText(string.Format("{0}/{1}", counter.CurrentCounters, counter.CountersNeeded), false);

						sprites[0].Sprite.SolidColor = true;
					}
				}

				if(task.noticeboardTask is NoticeboardCombatComboTask)
				{
					sprites[0].Sprite.SolidColor = false;
					NoticeboardCombatComboTask combo = (NoticeboardCombatComboTask)task.noticeboardTask;
					if(combo.CurrentCombos != lastCompletion)
					{
						lastCompletion = combo.CurrentCombos;
						completionLabels[0].SetText(string.Format("{0}/{1}", combo.CurrentCombos, combo.CombosNeeded), false);

						sprites[0].Sprite.SolidColor = true;
					}
				}
			}
		}
	}
}
