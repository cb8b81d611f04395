/*
 * Tracks recharge timers for a fixed set of items, in in-game hours, against the maximums in
 * CooldownMaximums. GetCooldown creates an entry lazily, already full, the first time a listed
 * item is queried. StartCooldown sets it to zero; Update adds each frame's elapsed time converted
 * to game hours, and AddFullHour adds one hour. Both are clamped to the item's maximum. Items not
 * in the table are never cooling down.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
namespace TopDownEditor
{
	public class ItemCooldown
	{
		public List<Cooldown> Cooldowns = new List<Cooldown>();

		public static Dictionary<ItemLookup, float> CooldownMaximums = new Dictionary<ItemLookup, float>
		{
			{ ItemLookup.Rainstick, 24f },
			{ ItemLookup.Blizzard_Staff, 24f },
			{ ItemLookup.Lightning_Rod, 24f },
			{ ItemLookup.Fog_Horn, 24f },
			{ ItemLookup.Calmonica, 24f },
			{ ItemLookup.Snowglobe, 24f },
			{ ItemLookup.Wuther_Ring, 24f },
			{ ItemLookup.Piscatootle, 0.666f },
			{ ItemLookup.Music_Box, 1344f }
		};

		public bool CoolingDown(int uniqueID)
		{
			float normalized = this.CooldownNormalized(uniqueID);
			return normalized < 1f;
		}

		/// <summary>
		/// Returns Time divided by the item's maximum, where 1 means ready. For example, a
		/// Rainstick at 6 hours gives 0.25. Unlisted items return 1 because GetCooldown gives null
		/// for them.
		/// </summary>
		public float CooldownNormalized(int uniqueId)
		{
			var cooldown = this.GetCooldown(uniqueId);
			if(cooldown != null)
			{
				return cooldown.Time/CooldownMaximums[(ItemLookup)cooldown.UniqueID];
			}else
			{
				return 1f;
			}
		}

		public void StartCooldown(int uniqueId)
		{
			this.GetCooldown(uniqueId)?.Reset();
		}

		Cooldown GetCooldown(int uniqueID)
		{
			if(!CooldownMaximums.ContainsKey((ItemLookup)uniqueID))
			{
				return null;
			}

			Cooldown existing = null;
			foreach(Cooldown cooldown in this.Cooldowns)
			{
				if(cooldown.UniqueID == uniqueID)
				{
					existing = cooldown;
					break;
				}
			}
			if(existing == null)
			{
				existing = new Cooldown()
				{
					UniqueID = uniqueID
				};
				existing.Time = CooldownMaximums[(ItemLookup)uniqueID];
				this.Cooldowns.Add(existing);
			}
			
			return existing;
		}

		public void Update()
		{
			foreach (Cooldown cooldown in this.Cooldowns)
			{
				// Turns the frame's milliseconds into seconds and then into game hours. For
				// example, 16 ms when an hour lasts 60 seconds adds about 0.00027.
				float newValue = cooldown.Time + BaseGame.gametime.ElapsedGameTime.Milliseconds / 1000f / GameStatePlayGame.GetSecondsInHour();
				cooldown.Time = (float)Math.Min(CooldownMaximums[(ItemLookup)cooldown.UniqueID], newValue);
			}
		}

		public void AddFullHour()
		{
			foreach(Cooldown cooldown in this.Cooldowns)
			{
				float newValue = cooldown.Time + 1;
				cooldown.Time = (float)Math.Min(CooldownMaximums[(ItemLookup)cooldown.UniqueID], newValue);
			}
		}

		public class Cooldown
		{
			public int UniqueID;
			public float Time;

			public void Reset()
			{
				this.Time = 0;
			}
		}
	}
}
