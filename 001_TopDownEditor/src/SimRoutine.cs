/*
 * Holds a sim's daily schedule as 24 hourly activities and turns the current hour's activity into
 * a brain order. A routine comes from a preset filler, a copy of another routine, or a text file
 * under the data folder with one integer activity per line; SaveRoutine writes that same format.
 * SetBrainOrder starts from the routine's slot for the current hour and lets player family sims
 * follow injury, curse and rota rules instead. It then applies insomnia and replaces the top order
 * only when the chosen activity differs. SimRoutineOverride ties a routine id to a sim id and
 * loads that routine's file on first use.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    public class SimRoutine
    {
        public ScriptSimBase Sim = null;

        /// <summary>
        /// Stays empty unless the name-taking constructor is used; the copy constructor doesn't
        /// copy it.
        /// </summary>
        string name = "";
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// The index is the hour 0–23, read with GameStatePlayGame.TimeOfDay.
        /// </summary>
        public SimActivity[] RoutineForHour = new SimActivity[24];

        //Default constructor 24 long none
        public SimRoutine()
        {
            for (int i = 0; i < 24; i++)
            {
                RoutineForHour[i] = SimActivity.NONE;
            }
        }

        public SimRoutine(string routinename)
        {
            for (int i = 0; i < 24; i++)
            {
                RoutineForHour[i] = SimActivity.NONE;
            }
            name = routinename;
        }

        /// <summary>
        /// Copies only the 24 activities; Name and Sim keep their defaults.
        /// </summary>
        public SimRoutine(SimRoutine existing)
        {
            CopyRoutine(existing);
        }

        /// <summary>
        /// Overwrites every hour with the values from existing, which must be non-null. The enum
        /// values are copied, so later edits to either routine don't affect the other.
        /// </summary>
        public void CopyRoutine(SimRoutine existing)
        {
            for (int i = 0; i < 24; i++)
            {
                RoutineForHour[i] = existing.RoutineForHour[i];
            }
        }

        //Custom routine constructor
        public SimRoutine(bool useDefault)
        {
            // true fills the adult work preset; false leaves every hour as NONE.
            if (useDefault)
            {
                SetDefault();
            }
            else
            {
                for (int i = 0; i < 24; i++)
                {
                    RoutineForHour[i] = SimActivity.NONE;
                }
            }
        }

        /// <summary>
        /// Copies entries in order starting at hour 0. A shorter list leaves the later hours
        /// untouched, and more than 24 entries throw IndexOutOfRangeException.
        /// </summary>
        public void SetFromList(List<SimActivity> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                RoutineForHour[i] = list[i];
            }
        }

        /// <summary>
        /// Sleep for hours 19–23 and 0–7, awake for 8–18.
        /// </summary>
        public void SetBabyDefault()
        {
            RoutineForHour[0] = SimActivity.SLEEP;
            RoutineForHour[1] = SimActivity.SLEEP;
            RoutineForHour[2] = SimActivity.SLEEP;
            RoutineForHour[3] = SimActivity.SLEEP;
            RoutineForHour[4] = SimActivity.SLEEP;
            RoutineForHour[5] = SimActivity.SLEEP;
            RoutineForHour[6] = SimActivity.SLEEP;
            RoutineForHour[7] = SimActivity.SLEEP;
            RoutineForHour[8] = SimActivity.BABYAWAKE;
            RoutineForHour[9] = SimActivity.BABYAWAKE;
            RoutineForHour[10] = SimActivity.BABYAWAKE;
            RoutineForHour[11] = SimActivity.BABYAWAKE;
            RoutineForHour[12] = SimActivity.BABYAWAKE;
            RoutineForHour[13] = SimActivity.BABYAWAKE;
            RoutineForHour[14] = SimActivity.BABYAWAKE;
            RoutineForHour[15] = SimActivity.BABYAWAKE;
            RoutineForHour[16] = SimActivity.BABYAWAKE;
            RoutineForHour[17] = SimActivity.BABYAWAKE;
            RoutineForHour[18] = SimActivity.BABYAWAKE;
            RoutineForHour[19] = SimActivity.SLEEP;
            RoutineForHour[20] = SimActivity.SLEEP;
            RoutineForHour[21] = SimActivity.SLEEP;
            RoutineForHour[22] = SimActivity.SLEEP;
            RoutineForHour[23] = SimActivity.SLEEP;
        }

        /// <summary>
        /// Same shape as SetDefault, with PLAY in place of WORK for hours 8–18.
        /// </summary>
        public void SetKidDefault()
        {
            RoutineForHour[0] = SimActivity.SLEEP;
            RoutineForHour[1] = SimActivity.SLEEP;
            RoutineForHour[2] = SimActivity.SLEEP;
            RoutineForHour[3] = SimActivity.SLEEP;
            RoutineForHour[4] = SimActivity.SLEEP;
            RoutineForHour[5] = SimActivity.SLEEP;
            RoutineForHour[6] = SimActivity.EAT;
            RoutineForHour[7] = SimActivity.EAT;
            RoutineForHour[8] = SimActivity.PLAY;
            RoutineForHour[9] = SimActivity.PLAY;
            RoutineForHour[10] = SimActivity.PLAY;
            RoutineForHour[11] = SimActivity.PLAY;
            RoutineForHour[12] = SimActivity.PLAY;
            RoutineForHour[13] = SimActivity.PLAY;
            RoutineForHour[14] = SimActivity.PLAY;
            RoutineForHour[15] = SimActivity.PLAY;
            RoutineForHour[16] = SimActivity.PLAY;
            RoutineForHour[17] = SimActivity.PLAY;
            RoutineForHour[18] = SimActivity.PLAY;
            RoutineForHour[19] = SimActivity.GOHOME;
            RoutineForHour[20] = SimActivity.EAT;
            RoutineForHour[21] = SimActivity.EAT;
            RoutineForHour[22] = SimActivity.SLEEP;
            RoutineForHour[23] = SimActivity.SLEEP;
        }

        /// <summary>
        /// Adult preset: sleep 0–5, eat 6–7, work 8–18, go home at 19, eat 20–21, sleep 22–23. The
        /// bool constructor uses it, and so does LoadRoutine when setDefault is true.
        /// </summary>
        public void SetDefault()
        {
            RoutineForHour[0] = SimActivity.SLEEP;
            RoutineForHour[1] = SimActivity.SLEEP;
            RoutineForHour[2] = SimActivity.SLEEP;
            RoutineForHour[3] = SimActivity.SLEEP;
            RoutineForHour[4] = SimActivity.SLEEP;
            RoutineForHour[5] = SimActivity.SLEEP;
            RoutineForHour[6] = SimActivity.EAT;
            RoutineForHour[7] = SimActivity.EAT;
            RoutineForHour[8] = SimActivity.WORK;
            RoutineForHour[9] = SimActivity.WORK;
            RoutineForHour[10] = SimActivity.WORK;
            RoutineForHour[11] = SimActivity.WORK;
            RoutineForHour[12] = SimActivity.WORK;
            RoutineForHour[13] = SimActivity.WORK;
            RoutineForHour[14] = SimActivity.WORK;
            RoutineForHour[15] = SimActivity.WORK;
            RoutineForHour[16] = SimActivity.WORK;
            RoutineForHour[17] = SimActivity.WORK;
            RoutineForHour[18] = SimActivity.WORK;
            RoutineForHour[19] = SimActivity.GOHOME;
            RoutineForHour[20] = SimActivity.EAT;
            RoutineForHour[21] = SimActivity.EAT;
            RoutineForHour[22] = SimActivity.SLEEP;
            RoutineForHour[23] = SimActivity.SLEEP;
        }

        /// <summary>
        /// Home-based preset: farming, an offering at 10, then garden, pets and cooking fill the
        /// day instead of work.
        /// </summary>
        internal void SetSpouseDefault()
        {
            RoutineForHour[0] = SimActivity.SLEEP;
            RoutineForHour[1] = SimActivity.SLEEP;
            RoutineForHour[2] = SimActivity.SLEEP;
            RoutineForHour[3] = SimActivity.SLEEP;
            RoutineForHour[4] = SimActivity.SLEEP;
            RoutineForHour[5] = SimActivity.SLEEP;
            RoutineForHour[6] = SimActivity.EAT;
            RoutineForHour[7] = SimActivity.EAT;
            RoutineForHour[8] = SimActivity.FARMING;
            RoutineForHour[9] = SimActivity.FARMING;
            RoutineForHour[10] = SimActivity.OFFERING;
            RoutineForHour[11] = SimActivity.GARDEN;
            RoutineForHour[12] = SimActivity.GARDEN;
            RoutineForHour[13] = SimActivity.PETS;
            RoutineForHour[14] = SimActivity.PETS;
            RoutineForHour[15] = SimActivity.COOK;
            RoutineForHour[16] = SimActivity.COOK;
            RoutineForHour[17] = SimActivity.COOK;
            RoutineForHour[18] = SimActivity.RELAX;
            RoutineForHour[19] = SimActivity.RELAX;
            RoutineForHour[20] = SimActivity.EAT;
            RoutineForHour[21] = SimActivity.EAT;
            RoutineForHour[22] = SimActivity.SLEEP;
            RoutineForHour[23] = SimActivity.SLEEP;
        }

        /// <summary>
        /// Builds the starting routine first, then overwrites hours in file order. A file with
        /// fewer than 24 lines keeps the preset or NONE for the rest, and a 25th line throws
        /// IndexOutOfRangeException. When the file is absent, the starting routine is returned
        /// unchanged.
        /// </summary>
        public static SimRoutine LoadRoutine(string fileName, bool setDefault)
        {
            SimRoutine routine = new SimRoutine(setDefault);

            string path = Path.Combine(RoutineFolder, fileName);
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string line;
                    int counter = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Each line is an integer cast straight to SimActivity, and the cast
                        // doesn't check that the value names a defined activity.
                        routine.RoutineForHour[counter] = (SimActivity)(UtilityFunctions.ParseInt(line));
                        counter++;
                    }
                }
            }
            else
            {
                // With a debugger attached in the editor, a missing file is written out from the
                // starting routine, so the next load finds it.
                if (System.Diagnostics.Debugger.IsAttached && GameStateGameModeEditor.IsInEditor)
                {
                    SaveRoutine(routine, fileName);
                }
            }
            return routine;
        }

        /// <summary>
        /// All routine files live in a Routines folder under BaseGame.DataPath.
        /// </summary>
        static string RoutineFolder
        {
            get
            {
                return Path.Combine(BaseGame.DataPath, "Routines");
            }
        }

        /// <summary>
        /// Writes all 24 hours as integers, one per line, in the format LoadRoutine reads; any
        /// existing file is overwritten.
        /// </summary>
        public static void SaveRoutine(SimRoutine routine, string fileName)
        {
            string path = Path.Combine(RoutineFolder, fileName);

            using (StreamWriter sw = new StreamWriter(path))
            {
                foreach (SimActivity act in routine.RoutineForHour)
                {
                    sw.WriteLine(((int)act).ToString());
                }
            }
        }

        /// <summary>
        /// Does nothing if the top order can't be interrupted, which also skips the healing and
        /// award checks below for that call.
        /// </summary>
        internal void SetBrainOrder(ScriptSimBase sim)
        {
            if(sim.BrainOrders.CanInterruptTop() == false)
            {
                return;
            }
            
            // Non-family sims, and family sims with an OverrideRoutine, keep this routine slot as
            // their activity.
            SimActivity todo = RoutineForHour[GameStatePlayGame.TimeOfDay];

            if (sim.IsPlayerFamily() && sim.OverrideRoutine == null)
            {
                if (sim.IsBaby() == false)
                {
                    // Injury takes priority over the curse and the rota, forcing sleep whatever
                    // the hour.
                    if(sim.saveData.InjuredState > 0)
                    {
                        todo = SimActivity.SLEEP;
                        if (sim.BrainOrders.IsTopOrder(todo) == false)
                        {
                            sim.BrainOrders.SetTopOrder(new SimOrder_NPCSleep());
                        }
                    }
                    else if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.CURSE) && sim.IsPartner() == false)
                    {
                        
                        // Under the Naida curse, non-partner family sims sleep at night and wander
                        // otherwise; the partner falls through to the rota.
                        if (GameStatePlayGame.IsNight())
                        {
                            todo = SimActivity.SLEEP;
                            if (sim.BrainOrders.IsTopOrder(todo) == false)
                            {
                                // The curse path uses SimOrder_Sleep, while injury and the routine
                                // mapping use SimOrder_NPCSleep.
                                sim.BrainOrders.SetTopOrder(new SimOrder_Sleep());
                            }
                        }
                        else
                        {
                            todo = SimActivity.WALK;
                        }
                    }
                    else
                    {
                        // Otherwise the family sim follows its saved order rota for this hour
                        // rather than the routine array.
                        todo = sim.saveData.orderRota.GetActivityForCurrentHour();
                    }

                    if (sim.IsAdult())
                    {
                        // Adults can't take EXPLORE, SOCIALISE or STUDY; they relax instead and
                        // the rota is updated for them.
                        if (todo == SimActivity.EXPLORE || todo == SimActivity.SOCIALISE || todo == SimActivity.STUDY)
                        {
                            todo = SimActivity.RELAX;
                            sim.saveData.orderRota.UpdateForAdult();
                        }
                    }                    
                }
                //Each hour spent sleeping heals the sim by one level
                if (GameStatePlayGame.HourChanged && sim.saveData.InjuredState > 0 && sim.BrainOrders.IsTopOrder(SimActivity.SLEEP))
                {
                    // This also applies to babies, since the check sits outside the IsBaby test.
                    // For example, InjuredState 3 needs three hour changes spent with sleep on
                    // top.
                    sim.saveData.InjuredState--;
                }

                //Sims can complete orders every 3 hours, but not if a player is out on GATHER because they will get the bonus if they return home
                if (GameStatePlayGame.TimeOfDay % 3 == 0 && GameStatePlayGame.HourChanged && sim.BrainOrders.GetTop() != null && GameStatePlayGame.saveData.PlayerData.IsGatherActive(sim.UniqueID) == false)
                {
                    sim.BrainOrders.GetTop().FamilyOrderCompleteAwards();
                }
            }

            // Insomnia swaps sleep for its own activity, for family and non-family sims alike.
            if(todo == SimActivity.SLEEP && IsInsomniaActive(sim))
            {
                todo = SimActivity.INSOMNIA;
            }

            //Don't repeat the log or reset the order unnecessarily
            if (sim.BrainOrders.IsTopOrder(todo) == false)
            {
                // The log stores the activity as its integer value, and the partner's summary text
                // is refreshed only when the order actually changes.
                GameStatePlayGame.log.AddEntry(LogEntryType.SIM_ORDER_CHANGED, sim.UniqueID, (int)todo);
                sim.BrainOrders.SetTopOrder(GetOrderForTime(todo));
                if(GameStatePlayGame.saveData.PlayerData.Partner == sim.UniqueID)
                {
                    sim.SummaryInfo = sim.BrainOrders.GetTopOrderInfo();
                }
            }
        }

        private bool IsInsomniaActive(ScriptSimBase sim)
        {
            if(sim.saveData.HasItemTraitActive(ItemTrait.Insomnia))
            {
                // Active for hours 22–23 and from midnight up to the intensity's sleep hour. For
                // example, intensity 4 gives sleep hour 2, so hours 22, 23, 0 and 1 turn sleep
                // into insomnia. Babies never get it.
                if(GameStatePlayGame.TimeOfDay > 21 || GameStatePlayGame.TimeOfDay < GetInsomniaSleepHour(sim.saveData.GetTraitIntensity(ItemTrait.Insomnia)))
                {
                    return sim.IsBaby() == false;
                }
            }
            return false;
        }

        /// <summary>
        /// An intensity below 3 gives 1, 3–4 gives 2, and 5 or more gives 3.
        /// </summary>
        private int GetInsomniaSleepHour(int rating)
        {
            if(rating < 3) //Less than 30%
            {
                return 1;
            }
            if (rating < 5) //Less than 50%
            {
                return 2;
            }

            //Rating is 50% or more, they stay awake the longest
            return 3;
        }

        /// <summary>
        /// The raw slot for the current hour, without the family, injury or insomnia rules that
        /// SetBrainOrder applies.
        /// </summary>
        public SimActivity GetActivityForHour()
        {
            return RoutineForHour[GameStatePlayGame.TimeOfDay];
        }

        /// <summary>
        /// Creates a new order object on each call. SLEEP maps to SimOrder_NPCSleep and NONE to
        /// SimOrder_Idle, and an activity with no case throws.
        /// </summary>
        private SimOrder GetOrderForTime(SimActivity simActivity)
        {
            switch (simActivity)
            {
                case SimActivity.SLEEP:
                    return new SimOrder_NPCSleep();
                case SimActivity.GETUP:
                    return new SimOrder_GetUp();
                case SimActivity.OPENSHOP:
                    return new SimOrder_OpenShop();                    
                case SimActivity.WORK:
                    return new SimOrder_Work();                
                case SimActivity.GOHOME:
                    return new SimOrder_ReturnHome();
                case SimActivity.GARDEN:
                    return new SimOrder_Garden();
                case SimActivity.RELAX:
                    return new SimOrder_Relax();
                case SimActivity.EAT:
                    return new SimOrder_NPCFindFood();
                case SimActivity.MEALBREAK:
                    return new SimOrder_MealBreak();
                case SimActivity.FARMING:
                    return new SimOrder_Farm();
                case SimActivity.TAVERN:
                    return new SimOrder_Tavern();                
                case SimActivity.PLAY:
                    return new SimOrder_Play();
                case SimActivity.WALK:
                    return new SimOrder_RandomWander();
                case SimActivity.STUDY:
                    return new SimOrder_Study();
                case SimActivity.SHOPPING:
                    return new SimOrder_Shopping();
                case SimActivity.HOUSE:
                    return new SimOrder_House();
                case SimActivity.GET_HONEY:
                    return new SimOrder_CollectHoney();
                case SimActivity.MILKCOW:
                    return new SimOrder_MilkCow();
                case SimActivity.GATE:
                    return new SimOrder_Gate();
                case SimActivity.WORSHIP:
                    return new SimOrder_Worship();
                case SimActivity.TENDCATS:
                    return new SimOrder_TendCats();
                case SimActivity.FEEDBABY:
                    return new SimOrder_FeedBaby();
                case SimActivity.VISITCOW:
                    return new SimOrder_VisitCow();
                case SimActivity.BARTENDER:
                    return new SimOrder_Bartender();
                case SimActivity.NONE:
                    return new SimOrder_Idle();
                case SimActivity.HENGE_TASK:
                    return new SimOrder_HengeTask();
                case SimActivity.ASH_TASK:
                    return new SimOrder_AshTask();
                case SimActivity.SIBLING_NORTHGATE:
                    return new SimOrder_SiblingNorthGate();
                case SimActivity.FATHER_DRUIDA:
                    return new SimOrder_FatherDruida();
                case SimActivity.OFFERING:
                    return new SimOrder_Offering();
                case SimActivity.PETS:
                    return new SimOrder_Pets();
                case SimActivity.COOK:
                    return new SimOrder_Cook();
                case SimActivity.FAMILY_COOK:
                    return new SimOrder_FamilyCook();
                case SimActivity.RETURN_FROM_GATHER:
                    return new SimOrder_ReturnHomeFromGather();
                case SimActivity.POTT_INTRO:
                    return new SimOrder_PottIntro();
                case SimActivity.MOON_RANGED:
                    return new SimOrder_MoonRanged();
                case SimActivity.EXPLORE:
                    return new SimOrder_Explore();
                case SimActivity.SOCIALISE:
                    return new SimOrder_Socialise();
                case SimActivity.BABYAWAKE:
                    return new SimOrder_BabyAwake();
                case SimActivity.ICABOD_GS:
                    return new SimOrder_IcabodGoodStore();
                case SimActivity.INSOMNIA:
                    return new SimOrder_Insomnia();
            }

            // Reached by any SimActivity value without a case above, including casts of unknown
            // integers from routine files.
            throw new Exception("Unexpected Sim Activity");
        }
    }
    /// <summary>
    /// Links a sim id to a numbered override routine whose hours come from
    /// RoutineOverride&lt;id&gt;.txt, starting from all NONE.
    /// </summary>
    public class SimRoutineOverride
    {
        SimRoutine overridenRoutine = null;

        public int OverrideRoutineID;
        public int SimID;

        /// <summary>
        /// Leaves the routine null; GetRoutine loads it from OverrideRoutineID on first use, so
        /// that field must be set before then.
        /// </summary>
        public SimRoutineOverride()
        {

        }

        public SimRoutineOverride(int npcid, int routineid)
        {
            OverrideRoutineID = routineid;
            SimID = npcid;
            LoadRoutine();
        }
        void LoadRoutine()
        {
            // For example, OverrideRoutineID 7 reads RoutineOverride7.txt from the routines
            // folder.
            string fileName = "RoutineOverride" + OverrideRoutineID + ".txt";
            overridenRoutine = SimRoutine.LoadRoutine(fileName, false);
        }

        /// <summary>
        /// Replaces the in-memory routine only; nothing is written to the file.
        /// </summary>
        public void SetRoutine(SimRoutine routine)
        {
            overridenRoutine = routine;
        }

        internal SimRoutine GetRoutine()
        {
            // Lazy load; after SetRoutine or a first load, the same instance is returned each
            // time.
            if(overridenRoutine == null)
            {
                LoadRoutine();
            }
            return overridenRoutine;
        }
    }
}
