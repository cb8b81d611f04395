/*
 * Builds one wiki record per permanent NPC, with family, traits, liked and disliked items and
 * story-task text, and writes the list to NPCs.json. Export first inverts each NPC's parent IDs
 * into a parent-to-children table. It then builds each NPC record and appends children from that
 * table after the parents and spouse. Only NPCs with a resolvable home, level and defined region
 * are written.
 */
using System.Collections.Generic;

namespace TopDownEditor.Wiki
{
	public static class WikiExportNPC
	{
		/// <summary>
		/// Relative of an NPC; Type is one of "Parent", "Spouse" or "Child".
		/// </summary>
		public class FamilyNPC
		{
			public FamilyNPC() { }
			public FamilyNPC(ScriptSimBase sim, string type)
			{
				ID = sim.UniqueID;
				Name = sim.DisplayName;
				Type = type;
			}

			public int ID;
			public string Name;
			public string Type;
		}

		public class NPCTrait
		{
			public NPCTrait() { }

			public string Name;
		}

		public class NPCItem
		{
			public NPCItem() { }
			public NPCItem(PickupableObject item)
			{
				ID = item.UniqueID;
				Name = WikiExportUtil.GetItemName(item);
			}

			public int ID;
			public string Name;
		}

		public class NPCStoryLine
		{
			public NPCStoryLine() { }

			public string Type;
			public string Line;
		}

		public class NPCData
		{
			public int ID;
			public string Name;
			public int Age;
			public string Haven;
			public string Location;
			public string House;
			public string StoryTaskName;
			public string StoryTaskDescription;
			public List<FamilyNPC> Family = new List<FamilyNPC>();
			public List<WikiExportItems.TraitData> Traits = new List<WikiExportItems.TraitData>();
			public List<NPCItem> Likes = new List<NPCItem>();
			public List<NPCItem> Dislikes = new List<NPCItem>();
			public List<NPCStoryLine> StoryLines = new List<NPCStoryLine>();
		}

		public static void Export()
		{
			var npcDataList = new List<NPCData>();

			// Parent ID to the NPCs naming it as a parent. It is filled from every NPC with info,
			// including NPCs that are later left out of the export, so a parent can still list
			// such a child.
			var children = new Dictionary<int, List<ScriptSim_NPC>>();
			void AddParent(int parentID, ScriptSim_NPC pm)
			{
				// -1 marks an absent parent. The Contains check stops a child from being listed
				// twice under one parent.
				if (parentID == -1)
					return;

				List<ScriptSim_NPC> childrenList;
				if (!children.TryGetValue(parentID, out childrenList))
				{
					childrenList = new List<ScriptSim_NPC>();
					children.Add(parentID, childrenList);
				}
				if (!childrenList.Contains(pm))
				{
					childrenList.Add(pm);
				}
			}

			foreach (ScriptSimBase permanentSim in SimManager.PermanentSims)
			{
				ScriptSim_NPC npc;
				NPCInfo npcInfo;
				if ((npc = permanentSim as ScriptSim_NPC) != null && npc.TryGetNPCInfo(out npcInfo))
				{
					AddParent(npcInfo.Parent1ID, npc);
					AddParent(npcInfo.Parent2ID, npc);
				}
			}

			foreach (ScriptSimBase permanentSim in SimManager.PermanentSims)
			{
				ScriptSim_NPC npc;
				if ((npc = permanentSim as ScriptSim_NPC) != null)
				{
					var data = new NPCData()
					{
						ID = npc.UniqueID,
						Name = npc.DisplayName,
						Age = npc.GetCurrentAge()
					};

					SimHome home;
					OverviewMap level;
					// An NPC whose home or level lookup fails, or whose region ID is not a defined
					// RegionRep, is left out of the JSON entirely, not written with empty location
					// fields.
					if (GameStatePlayGame.Overview.HomeLookup.TryGetValue(npc.AssociatedHome, out home) &&
						GameStatePlayGame.Overview.MapLookup.TryGetValue(npc.AssociatedLevel, out level))
					{
						if (System.Enum.IsDefined(typeof(RegionRep), level.RegionID))
						{
							var regionHaven = (RegionRep)level.RegionID;
							data.Haven = WikiExportUtil.GetHavenName(regionHaven);
							data.Location = level.DisplayName;
							data.House = WikiExportUtil.GetHouseName(home.DisplayName);

							NPCInfo info;
							if (npc.TryGetNPCInfo(out info))
							{
								if (info.Parent1ID != -1)
								{
									ScriptSimBase parent;
									if (SimManager.PermanentSimLookup.TryGetValue(info.Parent1ID, out parent))
									{
										data.Family.Add(new FamilyNPC(parent, "Parent"));
									}
								}

								if (info.Parent2ID != -1)
								{
									ScriptSimBase parent;
									if (SimManager.PermanentSimLookup.TryGetValue(info.Parent2ID, out parent))
									{
										data.Family.Add(new FamilyNPC(parent, "Parent"));
									}
								}

								if (info.SpouseID != -1)
								{
									ScriptSimBase spouse;
									if (SimManager.PermanentSimLookup.TryGetValue(info.SpouseID, out spouse))
									{
										data.Family.Add(new FamilyNPC(spouse, "Spouse"));
									}
								}

								if (info.Traits != null && info.Traits.Count > 0)
								{
									foreach (var trait in info.Traits)
									{
										// Trait values with no matching ItemTrait member are
										// dropped rather than cast.
										if (System.Enum.IsDefined(typeof(ItemTrait), trait))
										{
											data.Traits.Add(new WikiExportItems.TraitData((ItemTrait)trait));
										}
									}
								}
								
								// Like and hate IDs not found in the full item lookup are skipped.
								if (info.Likes != null && info.Likes.Count > 0)
								{
									foreach(var id in info.Likes)
									{
										if (LootManager.FullItemLookup.TryGetValue(id, out PickupableObject item))
										{
											data.Likes.Add(new NPCItem(item));
										}
									}
								}

								if (info.Hates != null && info.Hates.Count > 0)
								{
									foreach(var id in info.Hates)
									{
										if (LootManager.FullItemLookup.TryGetValue(id, out PickupableObject item))
										{
											data.Dislikes.Add(new NPCItem(item));
										}
									}
								}
							}

							List<ScriptSim_NPC> childrenList;
							if (children.TryGetValue(npc.UniqueID, out childrenList))
							{
								foreach (var child in childrenList)
								{
									data.Family.Add(new FamilyNPC(child, "Child"));
								}
							}

							var storyTasks = NoticeboardTaskManager.GetNPCStoryTrigger(npc.UniqueID);
							if (storyTasks != null)
							{
								// All text keys come from the upper-cased task name; for example,
								// a task named "Fish" reads STORYTASK_FISH_NAME. The "Love" line
								// uses the _START key and "Complete" uses _END.
								data.StoryTaskName = WikiExportUtil.CombineLines("STORYTASK_" + storyTasks.Name.ToUpper() + "_NAME", true);
								data.StoryTaskDescription = WikiExportUtil.CombineLines("STORYTASK_" + storyTasks.Name.ToUpper() + "_DESC", true);
								data.StoryLines.Add(new NPCStoryLine()
								{
									Type = "Friendly",
									Line = WikiExportUtil.CombineLines("STORYTASK_" + storyTasks.Name.ToUpper() + "_FRIENDLY", true)
								});
								data.StoryLines.Add(new NPCStoryLine()
								{
									Type = "Like",
									Line = WikiExportUtil.CombineLines("STORYTASK_" + storyTasks.Name.ToUpper() + "_LIKE", true)
								});
								data.StoryLines.Add(new NPCStoryLine()
								{
									Type = "Love",
									Line = WikiExportUtil.CombineLines("STORYTASK_" + storyTasks.Name.ToUpper() + "_START", true)
								});
								data.StoryLines.Add(new NPCStoryLine()
								{
									Type = "Complete",
									Line = WikiExportUtil.CombineLines("STORYTASK_" + storyTasks.Name.ToUpper() + "_END", true)
								});

								// Remove empty lines
								for (int i=data.StoryLines.Count-1; i>=0; --i)
								{
									if (string.IsNullOrEmpty(data.StoryLines[i].Line))
									{
										data.StoryLines.RemoveAt(i);
									}
								}
							}

							npcDataList.Add(data);
						}
					}
				}
			}

			// The path is relative to the process working directory, the same as the item export.
			MonoProtoFramework.SerializationUtil.WriteJSONToFile(npcDataList, "..\\WikiExport\\NPCs.json");
		}
	}
}
