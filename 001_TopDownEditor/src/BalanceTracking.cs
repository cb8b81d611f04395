/*
 * Adds up each day's money and reputation changes for balance analysis. The Update methods add
 * deltas to the current day's totals. NewDay stores the current day in an in-memory list and, when
 * debug is enabled, appends a tab-separated line to a text file one directory up. It then resets
 * the totals for the next day. CompileAndShowCurrentSession writes a header, every stored day and
 * the day in progress to another file, then opens that file.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Text;
using TopDownEditor;

namespace TopDownEditor
{
    public class BalanceTracking
    {
        ReputationTracking repTrack;
        int BrassChange;
        List<TrackedDay> days = new List<TrackedDay>();
        /// <summary>
        /// Stays null until NewDay or CompileAndShowCurrentSession first needs it; either one sets
        /// it to Birthdate(0).
        /// </summary>
        Birthdate date;

        public BalanceTracking()
        {
            repTrack = new ReputationTracking();
            BrassChange = 0;
        }

        public void NewDay()
        {
            if (date == null)
            {
                date = new Birthdate(0);
            }

            if (BaseGame.IsDebugEnabled)
            {
                // Combining a single element just returns that relative path, so the file lands in
                // the parent of the working directory.
                string filename = System.IO.Path.Combine(new string[] { "..\\BalanceTracking.txt" });
                if (System.IO.File.Exists(filename))
                {
                    using (System.IO.StreamWriter file = System.IO.File.AppendText(filename))
                    {
                        file.WriteLine(GetLineToWrite(date, BrassChange, repTrack));
                    }
                }
                else
                {
                    using (System.IO.StreamWriter file = System.IO.File.CreateText(filename))
                    {
                        file.WriteLine(GetLineToWrite(date, BrassChange, repTrack));
                    }
                }
            }

            // The current ReputationTracking object moves into the stored day and a new one is
            // created afterwards, so later updates do not change recorded days.
            this.days.Add(new TrackedDay(this.date, this.repTrack, BrassChange));
            BrassChange = 0;
            repTrack = new ReputationTracking();
            // Each new day gets a fresh Birthdate(0) rather than a date derived from the previous
            // day.
            date = new Birthdate(0);
        }

        private String GetLineToWrite(Birthdate date, int brassChange, ReputationTracking repTrack)
        {
            // Nine tab-separated columns matching the header in CompileAndShowCurrentSession:
            // build version, save name, date, brass change, then shop, combat, NPC, task and other
            // reputation.
            return String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}", UI_ScreenBase.VERSION_NUMBER, GameSaveData.SaveName, date.ToString(),
                brassChange, repTrack.ShopRep, repTrack.CombatRep, repTrack.NPCRep, repTrack.TaskRep, repTrack.OtherRep);
        }

        public void CompileAndShowCurrentSession()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Build\tSave\tTime\tMoney\tShopRep\tCombatRep\tNPCRep\tTaskRep\tOtherRep");

            for(int i = 0; i < days.Count; i++)
            {
                sb.AppendLine(GetLineToWrite(days[i].date, days[i].BrassChange, days[i].repTrack));
            }

            if (date == null)
            {
                date = new Birthdate(0);
            }

            // The unfinished current day is written last, after every stored day.
            sb.AppendLine(GetLineToWrite(date, BrassChange, repTrack));

            using(System.IO.StreamWriter file = new System.IO.StreamWriter("..\\CurrentSessionTracking.txt"))
            {
                file.Write(sb);
            }

            // Starts the written .txt file by path, which opens it in the system's associated
            // program.
            System.Diagnostics.Process.Start("..\\CurrentSessionTracking.txt");
        }

        class TrackedDay
        {
            public Birthdate date;
            public ReputationTracking repTrack;
            public int BrassChange;

            public TrackedDay(Birthdate date, ReputationTracking rep, int brass)
            {
                this.date = date;
                this.repTrack = rep;
                this.BrassChange = brass;
            }
        }

        internal void UpdateBrass(int brassDelta)
        {
            BrassChange += brassDelta;
        }

        internal void UpdateCombatRep(int repDelta)
        {
            this.repTrack.CombatRep += repDelta;
        }

        internal void UpdateShopRep(int repDelta)
        {
            this.repTrack.ShopRep += repDelta;
        }

        internal void UpdateNPCRep(int repDelta)
        {
            this.repTrack.NPCRep += repDelta;
        }

        internal void UpdateTaskRep(int repDelta)
        {
            this.repTrack.TaskRep += repDelta;
        }

        internal void UpdateOtherRep(int repDelta)
        {
            this.repTrack.OtherRep += repDelta;
        }
    }
}
