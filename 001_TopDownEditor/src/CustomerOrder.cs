/*
 * Describes a single customer request: which item they want, at what rating, quantity and price,
 * and who asked, plus patient and bartering details that are kept in memory only. Item names and
 * sprites are looked up through LootManager from ItemID, and raw-material checks go through
 * RecipeManager to find an ORE ingredient, then look in the player's inventory and the shop
 * larder. Patient questions (symptom count, chat, note-card lines, ailment tag) are sent to the
 * ailment manager using AilmentID, but only for MALADY and SYMPTOM patients. SetupCustomer should
 * be called with the requesting sim before the customer fields are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class CustomerOrder
	{
		public int ItemID;
		public int Rating;
		public int Quantity;
		public int Price;
		public int EndPrice;
		public IngameTime time;
		public int CustomerRegion;
		public string CharacterName = "";
		public int CustomerID = -1;
		/// <summary>
		/// Fields marked XmlIgnore are not written to a save, so after loading they hold their
		/// defaults (false, 0, null, or the initial text).
		/// </summary>
		[XmlIgnore]
		public PatientType patientType;
		[XmlIgnore]
		public int AilmentID;
		[XmlIgnore]
		public bool Cured;
		[XmlIgnore] 
		public string OnCompleteReactionTag = "PATIENT_CURED";
		[XmlIgnore]
		public bool Bartering;
		[XmlIgnore]
		public CustomerRequirement customerRequirement;
		[XmlIgnore]
		public bool Crafting;
		[XmlIgnore]
		public string Text;
		[XmlIgnore]
		public bool HasResponded;
		[XmlIgnore]
		public bool ServedByWorker;		
		/// <summary>
		/// Accepted and Declined are serialised, so an order's outcome survives a save and reload.
		/// </summary>
		public bool Accepted;
		public bool Declined;
		[XmlIgnore]
		public bool CustomerCollecting;

		/// <summary>
		/// The text depends on which data is set: a deadline sentence when time is set, otherwise
		/// the custom Text if there is one, otherwise a generic request built from the item name
		/// and quantity.
		/// </summary>
		public override string ToString()
		{
			if (time!=null)
			{
				BaseGame.AddBanner("Non-localised text", Microsoft.Xna.Framework.Color.Red);
				return String.Format("{1}, you have {2} days and I'll be here at {3}", Quantity, LootManager.GetMasterItemEntryFromUID(ItemID).Name, time.GetDaysLeft(), time.Hour);
			}
			else if (Text!=null)
			{
				return Text;
			}
			else
			{
				BaseGame.AddBanner("Non-localised text", Microsoft.Xna.Framework.Color.Red);
				return String.Format("Am after {1} x {0}",  LootManager.GetMasterItemEntryFromUID(ItemID).Name, Quantity);
			}
		}

		/// <summary>
		/// Reads time without checking it, so call this only on orders created with an IngameTime.
		/// </summary>
		internal string GetLedgerString()
		{			
			return string.Format("Required in {0} days\nCollecting at {1}", time.GetDaysLeft(), time.Hour);			
		}

		internal int GetResultSprite()
		{
			return LootManager.GetMasterItemEntryFromUID(ItemID).spriteIdx;
		}

		internal string GetTradeString()
		{			
			return String.Format("Will you buy a {0} star {1} for {2} brass", Rating, LootManager.FullItemLookup[ItemID].Name, Price);
		}

		/// <summary>
		/// Checks the player's inventory first and falls back to the shop larder; either one
		/// holding a single unit of the ore gives true.
		/// </summary>
		internal bool HasMaterials(Shop shop)
		{
			// This returns null when the item has no recipe or the recipe has no ORE ingredient.
			PickupableObject instance = GetRawMaterialInstance(ItemID);
			if (instance == null)
			{
				return false;
			}
			if (GameStatePlayGame.player.Inventory.ContainsItemOfID(instance.UniqueID))
			{
				return true;
			}
			// Any count above zero in the larder is enough; the order's Quantity is not compared
			// here.
			return (shop.Larder_Materials.CountItems(instance.UniqueID) > 0);

		}

		internal bool HasMaterialsInShop(Shop shop)
		{
			PickupableObject instance = GetRawMaterialInstance(ItemID);
			if (instance == null)
			{
				return false;
			}
			return (shop.Larder_Materials.CountItems(instance.UniqueID) > 0);
		}

		/// <summary>
		/// Returns the catalogue entry of the first ingredient whose pickup type is ORE, in recipe
		/// order, and not a new instance.
		/// </summary>
		internal static PickupableObject GetRawMaterialInstance(int itemID)
		{
			CraftableRecipe recipe = RecipeManager.FindRecipeResult(itemID);
			if (recipe!=null)
			{
				for (int j = 0; j < recipe.itemsToCombo.Count; j++)
				{
					// Only the first ORE ingredient matters; a recipe with two ores reports just
					// the earlier one.
					if (LootManager.FullItemLookup[recipe.itemsToCombo[j]].typeOfPickup == PickupType.ORE)
					{
						return LootManager.FullItemLookup[recipe.itemsToCombo[j]];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a list of requirement categories from the moulds the player carries and picks one
		/// of them at random.
		/// </summary>
		internal void SetValidRequirement()
		{
			List<CustomerRequirement> validMoulds = new List<CustomerRequirement>();
			if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Sickle_Mould))
			{
				validMoulds.Add(CustomerRequirement.FARMING );
			}
			if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Sword_Mould))
			{
				validMoulds.Add(CustomerRequirement.WEAPON);
			}
			if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Shovel_Mould))
			{
				validMoulds.Add(CustomerRequirement.DIGGING );
			}
			if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Bucket_Mould))
			{
				validMoulds.Add(CustomerRequirement.COLLECTING );
			}
			// When the player has no moulds, customerRequirement keeps whatever value it already
			// had.
			if (validMoulds.Count>0)
			{
				customerRequirement = validMoulds[BaseGame.randgenerator.Next(validMoulds.Count)];
			}
		}

		/// <summary>
		/// A new pickup is created for ItemID and given this order's Rating.
		/// </summary>
		internal PickupableObject GetItem()
		{
			PickupableObject pickup = LootManager.GetNewPickupableBasedOnID(ItemID);
			pickup.StarRating = Rating;
			return pickup;
		}

		// used for apoth patients, returns count of known symptoms
		internal int GetSymptomCount()
		{
			// MALADY and SYMPTOM both count the ailment's CureTraits; shelf and craft patients
			// count as one symptom; any other type throws.
			switch (patientType)
			{
				case PatientType.MALADY:
					return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).CureTraits.Count;
				case PatientType.SYMPTOM:
					return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).CureTraits.Count;
				case PatientType.SHELF:
					return 1;
				case PatientType.CRAFT:
					return 1;
				default:
					throw new Exception("Unexpected patient type");
			}			
		}

		internal string GetNPCSymptomChat(int symptomIdx, Shop shop)
		{
			switch (patientType)
			{
				case PatientType.MALADY:
				case PatientType.SYMPTOM:
				{
					return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).GetSymptomNPCChat(symptomIdx);
				}					
				case PatientType.SHELF:
				case PatientType.CRAFT:
				default:
				{
					return "Not handled yet";
				}
			}			
		}

		internal List<string> GetSymptomInfoForNoteCard(Shop shop)
		{
			switch (patientType)
			{
				case PatientType.MALADY:
				case PatientType.SYMPTOM:
				{
					return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).GetSymptomsForNoteCard();
				}					
				case PatientType.SHELF:
				case PatientType.CRAFT:
				default:
				{
					return new List<string>();
				}
			}
		}

		private bool DoesBestCureTypeInclude(CureType expectedcure)
		{
			switch (patientType)
			{
				case PatientType.MALADY:
				case PatientType.SYMPTOM:
				{
					return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).IsRightCure(expectedcure);				}
				case PatientType.SHELF:
				case PatientType.CRAFT:
				default:
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Copies region, unique ID and first character name from the sim, so the order can be
		/// matched to that customer later.
		/// </summary>
		internal void SetupCustomer(ScriptSimBase sim)
		{
			CustomerRegion = sim.GetAssociatedRegion();
			CustomerID = sim.UniqueID;
			CharacterName = sim.AnimComp.GetFirstCharacterInfo().Name;
		}

		internal string GetAilment()
		{
			return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).Tag;
		}
	}
}
