/*
 * Loads and saves five combat data tables as JSON files in the Combat data folder, storing them in
 * static CombatData fields. Load runs at most once until IsLoaded is reset. The move-stats file is
 * read with a serializer whose binder accepts only direct subclasses of CombatAbilityEffect as
 * type names. Save writes all five tables back indented, keeping type names only for move stats.
 * GetDungeonType maps three levels to dungeon types.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MonoProtoFramework;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Serialization;

namespace TopDownEditor.Combat
{
	/// <summary>
	/// Json.NET binder for reading move stats; it checks every type name found in the file.
	/// </summary>
	public class CombatDataSerializationBinder : ISerializationBinder
	{
		/// <summary>
		/// Writes only the short class name, with no namespace or assembly.
		/// </summary>
		public void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = null;
			typeName = serializedType.Name;
		}

		public Type BindToType(string assemblyName, string typeName)
		{
			// With no assembly given, Type.GetType searches the calling assembly and the core
			// library, and returns null when nothing matches.
			Type type = Type.GetType(typeName);

			// Only direct subclasses pass. A subclass of a subclass, or any other type, throws,
			// naming the full type if one was found and the raw name otherwise.
			if (type == null || type.BaseType != typeof(CombatAbilityEffect))
			{
				throw new Exception("Tried to load invalid data type " + (type != null ? type.FullName : typeName));
			}

			return type;
		}
	}

	public static class CombatDataManager
	{
		/// <summary>
		/// Set only after all five files are read, so an exception partway through leaves it false
		/// and the next Load reads everything again.
		/// </summary>
		public static bool IsLoaded = false;

		/// <summary>
		/// Used by Save for move stats. Auto writes a type name only where a value's type differs
		/// from its declared type; these settings have no binder.
		/// </summary>
		public static JsonSerializerSettings PreserveTypeIndentedJsonSettings = new JsonSerializerSettings()
		{
			Formatting = Formatting.Indented,
			TypeNameHandling = TypeNameHandling.Auto
		};

		/// <summary>
		/// Used by Load for move stats, so each type name in the file passes through the binder.
		/// </summary>
		public static JsonSerializer PreserveTypeJsonSerializer = new JsonSerializer
		{
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new CombatDataSerializationBinder()
		};

		public static string BaseDataFolder
		{
			get
			{
				return Path.Combine(BaseGame.DataPath, "Combat");
			}
		}

		public static string EntityStatsPath
		{
			get
			{
				return Path.Combine(BaseDataFolder, "EntityStats.json");
			}
		}

		public static string MoveStatsPath
		{
			get
			{
				return Path.Combine(BaseDataFolder, "MoveStats.json");
			}
		}

		public static string WardsCharmsPath
		{
			get
			{
				return Path.Combine(BaseDataFolder, "WardsCharms.json");
			}
		}

		public static string ItemsPath
		{
			get
			{
				return Path.Combine(BaseDataFolder, "Items.json");
			}
		}

		public static string SwordsPath
		{
			get
			{
				return Path.Combine(BaseDataFolder, "Swords.json");
			}
		}

		/// <summary>
		/// Reads the files in a fixed order, and each assignment replaces a whole CombatData table.
		/// A missing or malformed file throws and stops the remaining loads.
		/// </summary>
		public static void Load()
		{
			if (IsLoaded)
			{
				return;
			}

			string entityStatsJson = System.IO.File.ReadAllText(EntityStatsPath);
			CombatData.EntityStatsData = JsonConvert.DeserializeObject<Dictionary<CombatEntityType, CombatEntityData>>(entityStatsJson);

			// Move stats are read through a stream, so the binder-equipped serializer can check
			// the effect types.
			using (StreamReader reader = new StreamReader(MoveStatsPath))
			using (JsonTextReader jsonReader = new JsonTextReader(reader))
			{
				CombatData.MoveData = PreserveTypeJsonSerializer.Deserialize<Dictionary<CombatEntityType, List<CombatMoveData>>>(jsonReader);
			}

			string wardsCharmsJson = System.IO.File.ReadAllText(WardsCharmsPath);
			CombatData.WardsCharmsData = JsonConvert.DeserializeObject<Dictionary<ItemLookup, CombatWardCharmData>>(wardsCharmsJson);

			string itemsJson = System.IO.File.ReadAllText(ItemsPath);
			CombatData.ItemData = JsonConvert.DeserializeObject<Dictionary<ItemLookup, CombatItemData>>(itemsJson);

			string swordsJson = System.IO.File.ReadAllText(SwordsPath);
			CombatData.SwordData = JsonConvert.DeserializeObject<Dictionary<ItemLookup, CombatSwordBaseStats>>(swordsJson);

			IsLoaded = true;
		}

		/// <summary>
		/// Overwrites the same five files Load reads; only the move stats keep type names.
		/// </summary>
		public static void Save()
		{
			System.IO.File.WriteAllText(EntityStatsPath, JsonConvert.SerializeObject(CombatData.EntityStatsData, Formatting.Indented));
			System.IO.File.WriteAllText(MoveStatsPath, JsonConvert.SerializeObject(CombatData.MoveData, PreserveTypeIndentedJsonSettings));
			System.IO.File.WriteAllText(WardsCharmsPath, JsonConvert.SerializeObject(CombatData.WardsCharmsData, Formatting.Indented));
			System.IO.File.WriteAllText(ItemsPath, JsonConvert.SerializeObject(CombatData.ItemData, Formatting.Indented));
			System.IO.File.WriteAllText(SwordsPath, JsonConvert.SerializeObject(CombatData.SwordData, Formatting.Indented));
		}

		public static CombatDungeonType GetDungeonType(LevelLookup level)
		{
			switch (level)
			{
				case LevelLookup.Simplewood:
					return CombatDungeonType.Simplewood;

				case LevelLookup.Midwood:
					return CombatDungeonType.Midwood;

				case LevelLookup.Toughwood:
					return CombatDungeonType.Toughwood;

				// Any other level throws, naming the level.
				default:
					throw new Exception(string.Format("No dungeon type for level {0}", level));
			}
		}
	}
}
