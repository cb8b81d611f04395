/*
 * Keeps one master's skill lines, each a set of required items and a reward, and saves, loads,
 * draws and steps through them. On reading, Setup takes the MASTER header and the string form of
 * AddSkillLine then adds each later line. Setup passes the parsed ID to SetCharacterID, which
 * builds the sim's idle animation and replaces the name just parsed with the sim's own name.
 * currentHighlight indexes skillLines and is read by Draw.
 */
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor {
	class SkillTree {
		public List<SkillLine> skillLines; //all skill lines
		int currentHighlight;
		public string DisplayName {
			get {
				return TextManager.Get("SkillTree_" + Name);
			}
		}
		public string Name = "";

		public ActiveAnimation anim;


		public SkillTree() {
			skillLines = new List<SkillLine>();
		}

		internal void AddSkillLine(List<int> list, int uniqueID) {
			skillLines.Add(new SkillLine() { ItemIDs = list, RewardUID = uniqueID });
		}

		/// <summary>
		/// Single-item form: one item, needed once, with a rating of one; the list form sets only
		/// ItemIDs and RewardUID.
		/// </summary>
		internal void AddSkillLine(int itemID, int UniqueID) {
			skillLines.Add(new SkillLine() { ItemIDs = new List<int>() { itemID }, RewardUID = UniqueID, ItemQuantities =new List<int>() { 1 }, ItemRatings=new List<int>() { 1 } });
		}

		internal int GetQuantityRequirement(int skillId, int itemUniqueId) {
			return skillLines[skillId].GetItemRequiredQuantity(itemUniqueId);
		}
		internal void Save(StreamWriter file) {
			file.WriteLine("MASTER:" + Name + "|" + CharacterID);
			foreach(SkillLine line in skillLines) {
				line.Save(file);
			}
		}
		internal void Setup(string line) {
			string[] parts = line.Split(new char[] { '|' });
			// Only the MASTER: prefix is stripped; a header with no '|' has no parts[1] and the
			// index throws.
			Name = parts[0].Replace("MASTER:", "");

			SetCharacterID(UtilityFunctions.ParseInt(parts[1]));
		}

		internal void AddSkillLine(string line) {
			skillLines.Add(new SkillLine(line));
		}
		public int CharacterID = 0;
		public int ShakeSkillToComplete = 0;

		internal void SetCharacterID(int character) {
			CharacterID = character;
			anim = new ActiveAnimation(SimManager.PermanentSimLookup[CharacterID].AnimComp.GetFirstCharacterInfo().TryGettingState(AnimationState.DOWN_IDLE), true);
			Name = SimManager.PermanentSimLookup[CharacterID].Name;
		}

		/// <summary>Moves the highlight up or down the skill lines, stopping at the ends.</summary>
		internal void MoveHighlightUp() {
			if(currentHighlight > 0) currentHighlight--;
		}

		internal void MoveHighlightDown() {
			// With no skill lines Count - 1 is -1, so the highlight stays at 0.
			if(currentHighlight < skillLines.Count - 1) currentHighlight++;
		}

		/// <summary>Plays the master's idle animation.</summary>
		internal void Update() {
			anim?.Update();
		}

		/// <summary>
		/// The master, then one row per skill line: the items it asks for and its reward. The
		/// highlighted row is outlined, and the first line not yet had shakes by
		/// ShakeSkillToComplete pixels while it is being completed.
		/// </summary>
		internal void Draw(BaseGame game) {
			anim?.Draw(game, new Microsoft.Xna.Framework.Rectangle(120, 160, 128, 128), Microsoft.Xna.Framework.Color.White);
			// FindIndex gives -1 when every line has its skill, so no row shakes then.
			int toComplete = skillLines.FindIndex(line => !line.HasSkill());
			for(int i = 0; i < skillLines.Count; i++) {
				// The same offset moves both the items and the reward of that row; zero or
				// negative ShakeSkillToComplete gives no shake.
				int shake = i == toComplete && ShakeSkillToComplete > 0 ? BaseGame.randgenerator.Next(-ShakeSkillToComplete, ShakeSkillToComplete + 1) : 0;
				int y = 160 + i * 90;
				for(int j = 0; j < skillLines[i].ItemIDs.Count; j++) {
					UI_Skill.DrawItem(game, skillLines[i].ItemIDs[j], 340 + j * 100 + shake, y + 40);
				}
				// The reward sits 60 pixels past the last item slot: with two items at 340 and
				// 440, it lands at 600.
				UI_Skill.DrawItem(game, skillLines[i].RewardUID, 340 + skillLines[i].ItemIDs.Count * 100 + 60 + shake, y + 40);
				if(i == currentHighlight) {
					// The box starts 60 pixels left of the first item and spans one slot per item,
					// one for the reward, plus 80; two items give a width of 380.
					game.DrawRectOutline(Microsoft.Xna.Framework.Color.Gold, new Microsoft.Xna.Framework.Rectangle(280, y, (skillLines[i].ItemIDs.Count + 1) * 100 + 80, 80), 2);
				}
			}
		}

		/// <summary>
		/// An empty list returns true.
		/// </summary>
		internal bool HasSkills() {
			for(int i = 0; i < skillLines.Count; i++) {
				if(!skillLines[i].HasSkill()) {
					return false;
				}
			}
			return true;
		}
	}
}
