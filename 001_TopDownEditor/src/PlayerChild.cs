/*
 * Records a player's child: name, birth date, appearance, stats, traits and stat progress. The
 * child is drawn through a lazily built NPC sim, which takes the child character for the matching
 * gender and applies this child's head, hair, skin and age palette. The debug readout finds the
 * live sim by UID and lists its mood, energy, curse status and the progress of each of the ten
 * stats. UID 0 means there is no child to spawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class PlayerChild
    {
        public string Name;
        public Birthdate DOB = new Birthdate();
        public int UID;
        public ActiveAnimation.HeadVariant headtype;
        public Gender gender;
        public CharacterStats stats;
        public List<ItemTrait> permtraits = new List<ItemTrait>();
        public StatLevellingProgress statProgress = new StatLevellingProgress();
        public int HairColor;
        public int SkinColor;

        public PlayerChild()
        {
            // A newly created child is born today and gets randomly generated child stats.
            DOB.year = GameStatePlayGame.CURRENT_YEAR;
            DOB.season = GameStatePlayGame.CURRENT_SEASON;
            DOB.day = GameStatePlayGame.CURRENT_DAY;

            stats = CharacterStats.GenerateRandomChildStats();
        }

        public PlayerChild(PlayerChild existing)
        {
            // UID and statProgress are not taken from the existing child.
            this.Name = existing.Name;
            DOB.year = existing.DOB.year;
            DOB.season = existing.DOB.season;
            DOB.day = existing.DOB.day;
            this.headtype = existing.headtype;
            this.gender = existing.gender;
            // The stats and trait list are assigned from the existing child rather than rebuilt
            // here.
            this.stats = existing.stats;
            this.permtraits = existing.permtraits;
            this.HairColor = existing.HairColor;
            this.SkinColor = existing.SkinColor;
        }

        private ScriptSim_NPC forDrawing;
        public ScriptSim_NPC GetSimToDraw()
        {
            // Built once and cached. The palette uses the child's age at the first call and is not
            // recomputed later.
            if (forDrawing == null)
            {
                forDrawing = new ScriptSim_NPC(CharacterManager.Characters[CharacterManager.GetPlayerCharacter(gender).ChildID]);
                forDrawing.AnimComp.activeAnim.SetHeadType(headtype, false);
                forDrawing.AnimComp.AddPaletteSwap("Player");
                PlayerEntity.SetPaletteSwap(forDrawing.AnimComp.PaletteSwap, gender, DOB.GetCurrentAgeAsOfToday(), HairColor, SkinColor, 0, 0);
            }
            return forDrawing;
        }

        internal void Draw(BaseGame game, Point loc)
        {
            if(forDrawing == null)
            {
                GetSimToDraw();
            }

            // Centres the sprite on loc by subtracting half of the sim's size.
            if(forDrawing != null)
                forDrawing.AnimComp.activeAnim.Draw(game, new Rectangle(loc - forDrawing.moveComp.Location.Size / new Point(2), forDrawing.moveComp.Location.Size), Color.White, forDrawing.AnimComp.PaletteSwap);
        }

        internal void DrawStatsProgress(BaseGame game)
        {
            int y = 30;

            // UID must be present in the permanent sim lookup.
            var sim = SimManager.PermanentSimLookup[UID];
            // Babies show only their opinion line. Older children get the full readout below.
            if (sim.IsBaby())
            {
                game.DrawStyledString("Baby " + sim.Name + " mood is " + sim.saveData.babyMood.GetDebugOpinion(), new Vector2(BaseGame.GameWindowWidth - 10, y), TextStyleEnum.TEXT,MonoProtoFramework.GUI.TextAlignment.RIGHT);
                return;
            }
            else
                game.DrawStyledString($"Child {sim.Name} mood is {sim.saveData.orderRota.Mood}", new Vector2(BaseGame.GameWindowWidth - 10, y), TextStyleEnum.TEXT, MonoProtoFramework.GUI.TextAlignment.RIGHT);

            y += 30;
            if (sim.saveData.workerSetup != null)
            {
                game.DrawStyledString($"Child energy is {sim.saveData.workerSetup.CurrentStamina}", new Vector2(BaseGame.GameWindowWidth - 10, y), TextStyleEnum.TEXT, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                y += 30;
            }
            if (GameStatePlayGame.saveData.PlayerData.IsHomeCurseActive(CurseLevel.Learn))
            {
                game.DrawStyledString($"Learning Blocked By Curse", new Vector2(BaseGame.GameWindowWidth - 10, y), TextStyleEnum.TEXTNEGATIVE, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                y += 30;
            }
            // Ten stats, matching the ten-entry arrays in StatLevellingProgress. Each drawn line
            // moves down by 30 pixels.
            for (int i = 0; i < 10; i++)
            {
                StatType stat = (StatType)i;
                string text = stat.ToString();
                // A stat below 20 shows raw value => progress/threshold. A stat at 20 or above is
                // shown as capped.
                if (statProgress.CanRaiseStat(stats, stat))
                {
                    text += "\t\t:" + stats.GetRawStat(stat) + "[RAW] => " + statProgress.GetPointsTowardsStat(stat) + "/" + statProgress.GetPointsToLevelStat(stat);
                }
                else
                {
                    text += ":" + stats.GetRawStat(stat) + "[RAW] Can't raise further";
                }
                game.DrawStyledString(text, new Vector2(BaseGame.GameWindowWidth - 10, y), TextStyleEnum.TEXT, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                y += 30;
            }

        }

        internal void GenerateTraits()
        {
            var arr = ScriptSim_NPC.GenerateTraits(stats.GetTraitsFromStats(false));
            // Clears the existing traits so the result reflects only the current stats.
            permtraits.Clear();
            for(int i =0; i < arr.Count; i++)
            {
                permtraits.Add((ItemTrait)arr[i]);
            }
        }

        internal bool ShouldSpawn()
        {
            return UID != 0;
        }
    }
}
