/*
 * Keeps the live trend, resource-abundance and funeral events for a play session in three public
 * lists. NewDay, when it is the first day of a month, appends a fresh batch of trends and
 * season-dependent resource events, then prunes any events that report themselves finished. Other
 * code queries the lists by region and type or by map. The Force methods either overwrite a
 * matching live event or append a new one. Generation never clears the lists, so only pruning
 * keeps them from growing, and this class only reads Funerals and never adds to or prunes it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class ActiveEventList
    {
        public List<TrendEvent> Trends = new List<TrendEvent>();
        public List<ResourceAbundance> Resources = new List<ResourceAbundance>();
        public List<FuneralEvent> Funerals = new List<FuneralEvent>();

        /// <summary>
        /// Generation runs on every call made while CURRENT_DAY is 1. Pruning then runs on every
        /// call, after generation, so a newly created event that already counts as finished is
        /// dropped at once.
        /// </summary>
        public void NewDay()
        {
            if (GameStatePlayGame.CURRENT_DAY == 1)
            {
                GenerateNewEventsForMonth();
            }

            HourlyCheckOnEventEnd();
        }

        /// <summary>
        /// Removes finished trends and resource events in place. After a RemoveAt the next element
        /// shifts down into index i, so i is decremented to check it again. For example, with [A
        /// finished, B finished], i=0 removes A, B moves to index 0, i becomes -1, the loop
        /// increment brings it back to 0, and B is then removed.
        /// </summary>
        public void HourlyCheckOnEventEnd()
        {
            for (int i = 0; i < Trends.Count; i++)
            {
                if (Trends[i].HasFinished())
                {
                    Trends.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < Resources.Count; i++)
            {
                if (Resources[i].HasFinished())
                {
                    Resources.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Every call adds one trend each of Epidemic, Fad and Craving, plus one InsectSwarm per
        /// region. Season-gated groups add FishFrenzy for season 3 and above, MushroomSporing for
        /// 2–3, FlowerBloom for 1–2 and OreRush for 1 and 4. Each of seasons 1 to 4 therefore
        /// enables two gated types; season 3, for example, gets fish, mushroom and insect, which
        /// makes 12 resource events. Passing false schedules each one on a random day instead of
        /// starting it now.
        /// </summary>
        void GenerateNewEventsForMonth()
        {
            Trends.Add(TrendEvent.CreateNewRandomEvent(TrendType.Epidemic));
            Trends.Add(TrendEvent.CreateNewRandomEvent(TrendType.Fad));
            Trends.Add(TrendEvent.CreateNewRandomEvent(TrendType.Craving));


            if (GameStatePlayGame.CURRENT_SEASON >= 3)
            {
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FishFrenzy, RegionRep.VALE, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FishFrenzy, RegionRep.SUMMERDOWN, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FishFrenzy, RegionRep.MELLOWFIELDS, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FishFrenzy, RegionRep.WOEMARSH, false));
            }

            if (GameStatePlayGame.CURRENT_SEASON == 2 || GameStatePlayGame.CURRENT_SEASON == 3)
            {
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.MushroomSporing, RegionRep.VALE, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.MushroomSporing, RegionRep.SUMMERDOWN, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.MushroomSporing, RegionRep.MELLOWFIELDS, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.MushroomSporing, RegionRep.WOEMARSH, false));
            }

            if (GameStatePlayGame.CURRENT_SEASON == 1 || GameStatePlayGame.CURRENT_SEASON == 2)
            {
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FlowerBloom, RegionRep.VALE, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FlowerBloom, RegionRep.SUMMERDOWN, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FlowerBloom, RegionRep.MELLOWFIELDS, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.FlowerBloom, RegionRep.WOEMARSH, false));

            }


            if (GameStatePlayGame.CURRENT_SEASON == 1 || GameStatePlayGame.CURRENT_SEASON == 4)
            {
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.OreRush, RegionRep.VALE, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.OreRush, RegionRep.SUMMERDOWN, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.OreRush, RegionRep.MELLOWFIELDS, false));
                Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.OreRush, RegionRep.WOEMARSH, false));
            }

            Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.InsectSwarm, RegionRep.VALE, false));
            Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.InsectSwarm, RegionRep.SUMMERDOWN, false));
            Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.InsectSwarm, RegionRep.MELLOWFIELDS, false));
            Resources.Add(ResourceAbundance.CreateNewRandomEvent(ResourceType.InsectSwarm, RegionRep.WOEMARSH, false));
        }
        /// <summary>
        /// Returns the first event with the given type and map whose start time has passed, so
        /// events that are scheduled but have not yet begun are ignored; returns null when none
        /// matches.
        /// </summary>
        internal ResourceAbundance GetActiveResourceEvent(ResourceType resource, int levelID)
        {
            for (int i = 0; i < Resources.Count; i++)
            {
                if (Resources[i].Type == resource && Resources[i].MapID == levelID && Resources[i].Time.HasTimePassed())
                {
                    return Resources[i];
                }
            }

            return null;
        }

        /// <summary>
        /// When a matching event is already running, its Count is reset to 0 and it takes the new
        /// Time, and the passed object is discarded. Only running events are matched, so a pending
        /// event for the same type and map does not block the append, and both then stay in the
        /// list. When the object is appended, the list holds that same instance.
        /// </summary>
        internal void ForceResourceEvent(ResourceAbundance resourceAbundance)
        {
            ResourceAbundance resource = this.GetActiveResourceEvent(resourceAbundance.Type, resourceAbundance.MapID);

            if (resource != null)
            {
                resource.Count = 0;
                resource.Time = resourceAbundance.Time;
            }
            else
            {
                Resources.Add(resourceAbundance);
            }
        }

        /// <summary>
        /// Matches on Haven and Type through GetTrendEventForHaven. On a match, the existing event
        /// takes the new ID and Date and the passed object is dropped; otherwise the passed trend
        /// is appended.
        /// </summary>
        public void ForceTrendEvent(TrendEvent trend)
        {
            TrendEvent trendevent = this.GetTrendEventForHaven(trend.Haven, trend.Type);

            if (trendevent != null)
            {
                trendevent.ID = trend.ID;
                trendevent.Date = trend.Date;
            }
            else
            {
                Trends.Add(trend);
            }

        }

        /// <summary>
        /// Returns the first trend for this region and type whose Date.IsBeforeDate() is false, or
        /// null.
        /// </summary>
        public TrendEvent GetTrendEventForHaven(RegionRep region, TrendType type)
        {
            for (int i = 0; i < Trends.Count; i++)
            {
                if (Trends[i].Haven == region && Trends[i].Type == type && !Trends[i].Date.IsBeforeDate())
                {
                    return Trends[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Draws one right-aligned line per event, 20 pixels from the window's right edge, starting
        /// at y=10 and stepping 25 pixels, trends first and resources after. Two trends and one
        /// resource land at y 10, 35 and 60. The good style marks trends whose date is in game and
        /// resources whose time has passed, and the bad style marks the rest.
        /// </summary>
        internal void DrawDebug(BaseGame game)
        {
            int YPos = 10;
            for (int i = 0; i < Trends.Count; i++)
            {
                game.DrawStyledString(Trends[i].Info(), new Vector2(BaseGame.GameWindowWidth - 20, YPos), Trends[i].Date.IsInGameDate() ? TextStyleEnum.GOOD_INFO : TextStyleEnum.BAD_INFO, TextAlignment.RIGHT);
                YPos += 25;
            }
            for (int i = 0; i < Resources.Count; i++)
            {
                game.DrawStyledString(Resources[i].Info(), new Vector2(BaseGame.GameWindowWidth - 20, YPos), Resources[i].Time.HasTimePassed() ? TextStyleEnum.GOOD_INFO : TextStyleEnum.BAD_INFO, TextAlignment.RIGHT);
                YPos += 25;
            }
        }

        /// <summary>
        /// Returns the first funeral whose region GameStatePlayGame.IsCurrentRegion accepts, or
        /// null if none does.
        /// </summary>
        internal FuneralEvent GetActiveFuneral()
        {
            for (int i = 0; i < Funerals.Count; i++)
            {
                if (GameStatePlayGame.IsCurrentRegion(Funerals[i].region))
                {
                    return Funerals[i];
                }
            }

            return null;
        }
    }
}
