/*
 * Describes one character's aging chain as four indices into CharacterManager.Characters (baby,
 * child, adult, elder), where -1 marks an absent stage, along with base skin, base hair and gender
 * values. The string constructor parses a comma-separated record that starts with "Aging:", and
 * WriteToFile writes the same field order back, so the two must change together. A static table
 * loaded once from Gen1SimNameToId.txt maps the adult character's name to an id. After parsing,
 * the adult's name also decides the palette-swap variant flags and the number of clothing choices.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor {
	public class AgingSetup {

		public enum HairColors { Unknown, NaturalBlonde, NaturalLightBrown, NaturalDarkBrown, NaturalBlack, NaturalGinger, NaturalRed, DyePink, DyePurple, DyeBlue, DyeGreen, DyeGrey };

		/// <summary>
		/// -1 means the stage is absent; SetupPaletteSwapOptions, GetSecondCharacter,
		/// GetGen1SimUniqueId and Contains test for it before indexing CharacterManager.Characters.
		/// </summary>
		public int BabyID = -1;
		public int ChildID = -1;
		public int AdultID = -1;
		public int ElderID = -1;
		public int RegionStyle = -1;
		public int BaseSkin;
		public int BaseHair;
		/// <summary>
		/// Stays 1 unless a palette swap exists for the adult's name, in which case it takes the
		/// row count of collection 2.
		/// </summary>
		public int ClothingChoices = 1;
		public int Gender;

		public bool HasSkinToneVariants { get; private set;}
		public bool HasHairColorVariants { get; private set; }

		private static Dictionary<string, int> Gen1SimNameToId;

		/// <summary>
		/// Each line is expected as "name,number"; lines that do not split into exactly two parts
		/// are skipped. If the file is missing, the table stays empty and GetGen1SimUniqueId
		/// returns -1. A name that appears twice makes Dictionary.Add throw inside the type
		/// initializer.
		/// </summary>
		static AgingSetup() {
			Gen1SimNameToId = new Dictionary<string, int>();
			var filepath = System.IO.Path.Combine(MonoProtoFramework.BaseGame.DataPath, "Gen1SimNameToId.txt");
			if (File.Exists(filepath)) {
				string line;
				using (StreamReader file = new StreamReader(filepath)) {
					while ((line = file.ReadLine()) != null) {
						var split = line.Split(new char[] { ',' });
						if (split.Length == 2) {
							Gen1SimNameToId.Add(split[0], MonoProtoFramework.UtilityFunctions.ParseInt(split[1]));
						}
					}
				}
			}
		}

		public AgingSetup() { }

		/// <summary>
		/// Example: "Aging:-1,3,4,-1,0,2,1" gives BabyID -1, ChildID 3, AdultID 4, ElderID -1,
		/// BaseSkin 0, BaseHair 2, Gender 1. At least six fields are required; without a seventh,
		/// Gender stays 0. RegionStyle is neither read nor written.
		/// </summary>
		public AgingSetup(string line) {
			line = line.Replace("Aging:", "");
			var split = line.Split(new char[]{','});
			BabyID = MonoProtoFramework.UtilityFunctions.ParseInt(split[0]);
			ChildID = MonoProtoFramework.UtilityFunctions.ParseInt(split[1]);
			AdultID = MonoProtoFramework.UtilityFunctions.ParseInt(split[2]);
			ElderID = MonoProtoFramework.UtilityFunctions.ParseInt(split[3]);
			BaseSkin = MonoProtoFramework.UtilityFunctions.ParseInt(split[4]);
			BaseHair = MonoProtoFramework.UtilityFunctions.ParseInt(split[5]);
			if (split.Length > 6) {
				Gender = MonoProtoFramework.UtilityFunctions.ParseInt(split[6]);
			}
			// Runs last because it reads Adult, which needs AdultID to be parsed first.
			SetupPaletteSwapOptions();
		}

		/// <summary>
		/// Returns -1 when there is no adult stage or the adult's name is not in the loaded table.
		/// </summary>
		internal int GetGen1SimUniqueId() {
			if (AdultID != -1 && Adult != null) {
				if (Gen1SimNameToId.ContainsKey(Adult.Name)) {
					return Gen1SimNameToId[Adult.Name];
				}
			}
			return -1;
		}

		internal bool HasID(int id) {
			return BabyID == id || ChildID == id || AdultID == id || ElderID == id;
		}

		/// <summary>
		/// Collection 0 sets the skin flag and collection 1 sets the hair flag, each only when it
		/// has more than one row.
		/// </summary>
		private void SetupPaletteSwapOptions() {
			if (AdultID != -1 && MonoProtoFramework.NewSprites.PaletteSwapperManager.DoesPaletteSwapExist(Adult.Name)) {
				var size = MonoProtoFramework.NewSprites.PaletteSwapperManager.GetCollectionCount(Adult.Name);
				HasSkinToneVariants = MonoProtoFramework.NewSprites.PaletteSwapperManager.GetCollectionRowsLength(Adult.Name, 0) > 1;
				HasHairColorVariants = MonoProtoFramework.NewSprites.PaletteSwapperManager.GetCollectionRowsLength(Adult.Name, 1) > 1;
				ClothingChoices = MonoProtoFramework.NewSprites.PaletteSwapperManager.GetCollectionRowsLength(Adult.Name, 2);
			}
		}

		/// <summary>
		/// Picks the stage after the first present one. With a baby and a child, it returns the
		/// child; with no baby but a child, the adult; with no child but an adult and an elder, the
		/// elder. Example: Baby -1, Child 3, Adult 4 gives character 4. It returns null when there
		/// is no adult, when no case fits (an adult alone), or when the index is past the list's
		/// end.
		/// </summary>
		internal CharacterInfo GetSecondCharacter() {
			if (AdultID == -1) {
				return null;
			}
			int secondCharacter = -1;
			if (BabyID != -1 && ChildID != -1) {
				secondCharacter = ChildID;
			} else if (BabyID == -1 && ChildID != -1 && AdultID != -1) {
				secondCharacter = AdultID;
			} else if (ChildID == -1 && AdultID != -1 && ElderID != -1) {
				secondCharacter = ElderID;
			}

			if (CharacterManager.Characters.Count > secondCharacter && secondCharacter != -1) {
				return CharacterManager.Characters[secondCharacter];
			}
			return null;
		}

		/// <summary>
		/// Indexes the list directly, so callers compare AdultID with -1 first.
		/// </summary>
		internal CharacterInfo Adult {
			get {
				return CharacterManager.Characters[AdultID];
			}
		}

		/// <summary>
		/// Writes seven fields in the order the string constructor reads them. Gender is always
		/// written, so a re-read fills the optional seventh field; ClothingChoices and RegionStyle
		/// are not saved.
		/// </summary>
		internal void WriteToFile(StreamWriter file) {
			file.Write("Aging:" + BabyID);
			file.Write("," + ChildID);
			file.Write("," + AdultID);
			file.Write("," + ElderID);
			file.Write("," + BaseSkin);
			file.Write("," + BaseHair);
			file.WriteLine("," + Gender);
		}

		/// <summary>
		/// Matches by Name, not by reference, so a different CharacterInfo with the same name
		/// counts as contained.
		/// </summary>
		internal bool Contains(CharacterInfo characterInfo) {
			if (BabyID != -1 && CharacterManager.Characters[BabyID].Name == characterInfo.Name) {
				return true;
			}
			if (ChildID != -1 && CharacterManager.Characters[ChildID].Name == characterInfo.Name) {
				return true;
			}
			if (AdultID != -1 && CharacterManager.Characters[AdultID].Name == characterInfo.Name) {
				return true;
			}
			if (ElderID != -1 && CharacterManager.Characters[ElderID].Name == characterInfo.Name) {
				return true;
			}
			return false;
		}
	}
}
