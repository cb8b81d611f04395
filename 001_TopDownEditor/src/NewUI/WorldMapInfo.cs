/*
 * Shows a side panel on the world map with facts about the location the map has selected: a title,
 * whether warp points are present, and avatars with known names for living NPCs whose homes are in
 * that location. Each Update compares the cached location with the map's current one and rebuilds
 * only when they differ. A rebuild destroys every row created last time and then lays out new rows
 * from top to bottom inside a scrollable box. A running y offset places each row, so the order of
 * the checks sets the order of the rows.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;

namespace TopDownEditor.NewUI
{
    class WorldMapInfo : UIElementBase
    {
        /// <summary>
        /// The owning world map, read each frame for its current location and warp mode.
        /// </summary>
        UIWorldMap map;

        UILabel title;
        /// <summary>
        /// Holds only the rows built in Update so they can be destroyed on the next change; the
        /// title is kept apart and stays for the panel's lifetime.
        /// </summary>
        List<UILabel> labels;
        List<UISim> avatars;
        UIScrollableBox scrollable;

        /// <summary>
        /// The location the rows were last built for; it starts null, so the first non-null map
        /// location triggers a build.
        /// </summary>
        WorldMapLocation location;

        /// <summary>
        /// A fixed 156 by 360 panel, anchored to the top right of its parent map.
        /// </summary>
        public WorldMapInfo(UIWorldMap map) : base(map, new Rectangle(0, 0, 156, 360))
        {
            RenderQueuedTextBeforeThis = true;

            Align(Aligns.TopRight);

            // A full-height disabled background; the second backing below starts 38 pixels lower
            // and parents the title and scroll box.
            var backging = new UINineSlice(this, UINineSlice.Types.Paper_DiaryFlip, new Rectangle(0, 0, Offset.Width, Offset.Height), UINineSliceBase.Modes.UseWidthAndHeight, true, ScrollBar.Styles.Inventory);
            backging.Disabled = DisabledValues.True;

            var backing = new UINineSlice(this, UINineSlice.Types.Paper_DiaryFlip, new Rectangle(0, 38, Offset.Width, Offset.Height - 38), UINineSliceBase.Modes.UseWidthAndHeight, true, ScrollBar.Styles.Inventory);

            AddShadow();

            this.map = map;

            labels = new List<UILabel>();
            avatars = new List<UISim>();

            title = new UILabel(backing, "", new Rectangle(0, 4, Offset.Width - 8, 20), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, true, true) { TruncateWithEllipsis = true }.Align(Aligns.TopCenter) as UILabel;

            // The scroll box is inset 4 pixels and is Offset.Height - 72 tall, which is 288 pixels
            // for this panel.
            scrollable = new UIScrollableBox(backing, new Rectangle(4, 24, Offset.Width - 6, Offset.Height - 72), UINineSlice.Types.Invisible, true, true, 16, false, ScrollBar.Styles.Paper);
        }

        protected override void Update()
        {
            // Reference comparison, so rows are rebuilt only when the map switches to a different
            // location object.
            if (location != map.CurrentLocation)
            {
                foreach(UILabel label in labels)
                {
                    label.Destroy();
                }

                foreach (UISim avatar in avatars)
                {
                    avatar.Destroy();
                }

                labels.Clear();
                avatars.Clear();

                location = map.CurrentLocation;

                // The old rows are already gone, so an unvisited location shows only the unknown
                // title.
                if (!location.Visited)
                {
                    title.SetText(TextManager.Get("UI_Map_Unknown"));
                }
                else
                {
                    int y = 0;

                    // Each feature has a pair of rows: a present row if the feature exists,
                    // otherwise an absent row only when the map is in the matching warp mode. Each
                    // row adds 16 pixels.
                    if (GameStatePlayGame.saveData.PlayerData.GoddessStatuePlacesVisited.Contains(location.MapID))
                    {
                        labels.Add(new UILabel(scrollable, TextManager.Get("UI_Map_GoddessStatue"), new Rectangle(4, y, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                        y += 16;
                    }
                    else if (map.Type == UIWorldMap.Types.GoddessWarp)
                    {
                        labels.Add(new UILabel(scrollable, TextManager.Get("UI_Map_NoGoddess"), new Rectangle(4, y, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                        y += 16;
                    }

                    if (location.Rootway)
                    {
                        labels.Add(new UILabel(scrollable, TextManager.Get("UI_Map_Rootway"), new Rectangle(4, y, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                        y += 16;
                    }
                    else if (map.Type == UIWorldMap.Types.RootwayWarp)
                    {
                        labels.Add(new UILabel(scrollable, TextManager.Get("UI_Map_NoRootway"), new Rectangle(4, y, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                        y += 16;
                    }

                    if (location.Toilet)
                    {
                        labels.Add(new UILabel(scrollable, TextManager.Get("UI_Map_Outhouse"), new Rectangle(4, y, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                        y += 16;
                    }
                    else if (map.Type == UIWorldMap.Types.ToiletWarp)
                    {
                        labels.Add(new UILabel(scrollable, TextManager.Get("UI_Map_NoOuthouse"), new Rectangle(4, y, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                        y += 16;
                    }

                    // The 8 pixel gap follows feature rows only if at least one was added; two
                    // rows give y = 32, then 40.
                    if (y > 0)
                    {
                        y += 8;
                    }

                    //Find the map node for this worldmap location to get the map ID
                    foreach(MapNode node in GameStatePlayGame.saveData.PlayerData.MapNodes)
                    {
                        // Save-data nodes are matched to the location by name, which supplies the
                        // MapID used for the title and the home lookup.
                        if (node.Name == location?.Obj.name)
                        {
                            // The title key is built from the ID, so MapID 7 reads "MapName_7".
                            title.SetText(TextManager.Get(string.Format("MapName_{0}", node.MapID)));

                            //Fetch the homes and sims in them
                            foreach (SimHome home in GameStatePlayGame.Overview.MapLookup[node.MapID].Homes)
                            {
                                // Every permanent sim is scanned for each home, keeping only
                                // living NPCs tied to that home's UID.
                                foreach (KeyValuePair<int,ScriptSimBase> kvp in SimManager.PermanentSimLookup)
                                {
                                    if (kvp.Value is ScriptSim_NPC s && kvp.Value.AssociatedHome == home.UID && !kvp.Value.IsDead())
                                    {
                                        //In sandbox, only show the player's sibling if a home has been assigned and she is not hidden
                                        if (!s.IsNPC(NPCLookup.Sibling) || !GameStatePlayGame.saveData.PlayerData.EnteredSandbox || (kvp.Value.AssociatedHome != 0 && !GameStatePlayGame.saveData.PlayerData.SiblingHidden))
                                        {
                                            // The avatar sits at x = 4 and the name at x = 28, 4
                                            // pixels lower. The name appears only if the player
                                            // knows it, but the 25 pixel row is used either way.
                                            avatars.Add(new UISim(scrollable, kvp.Value, new Point(4, y), true, UISim.Types.Avatar));
                                            if (kvp.Value.PlayerKnows(InfoType.NAME))
                                            {
                                                labels.Add(new UILabel(scrollable, kvp.Value.Name, new Rectangle(28, y + 4, Offset.Width - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.Worldmap_Items, false, true) { TruncateWithEllipsis = true });
                                            }
                                            y += 25;
                                        }
                                    }
                                }

                                // An 8 pixel gap follows each home, even one with no sims shown;
                                // two NPCs starting at y = 40 end at 90, then 98.
                                y += 8;
                            }
                            // Only the first node with a matching name is used.
                            break;
                        }
                    }
                }
            }
        }
    }
}
