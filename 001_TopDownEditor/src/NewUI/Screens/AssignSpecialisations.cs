/*
 * Lets the player set the specialisation of owned shops through a popup. Open stacks one
 * AssignSpecialisations block per shop type, either the given type or every type that has an
 * unlocked option besides None and at least one owned shop, summing their heights to size the
 * popup. Each block lists its type's owned shops with a side list of that type's unlocked
 * specialisations. The popup's apply button calls Apply on every block, which maps each side
 * list's selected index back through the block's specs list and sets it on the shop.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
	class AssignSpecialisations : UIElementBase
	{
		public static void Open(ShopType? shopType)
        {
			UIRoot newRoot = UIManagerBase.Instance.AddNewRoot();
			// Width is fixed at 256; the height is filled in once all blocks are stacked.
			var contents = new UIEmpty(null, new Rectangle(0, 0, 256, 0));

			int totalHeight = 0;

			List<AssignSpecialisations> assigns = new List<AssignSpecialisations>();

			if (shopType.HasValue)
            {
				assigns.Add(new AssignSpecialisations(contents, shopType.Value, Point.Zero, 256));
				totalHeight += assigns.Last().Offset.Height;
            }
			else
            {
				// One list is reused for every type, cleared and refilled by GetSpecialisations.
				List<ShopSpecialisation> specs = null;
				foreach (ShopType st in Enum.GetValues(typeof(ShopType)))
                {
					GetSpecialisations(st, ref specs);
					// More than one entry means something beyond None is unlocked; the break adds
					// a single block per type even when several shops of that type are owned.
					if(specs.Count > 1)
                    {
						foreach (int homeId in GameStatePlayGame.saveData.PlayerData.ShopsOwned)
                        {
							if(GameStatePlayGame.saveData.GetShopForHomeID(homeId).typeOfShop == st)
                            {
								assigns.Add(new AssignSpecialisations(contents, st, new Point(0, totalHeight), 256));
								totalHeight += assigns.Last().Offset.Height;
								break;
                            }
                        }
                    }
                }
            }

			contents.Offset.Height = totalHeight;

			var popup = new PopUpBoxPrefab(
				newRoot,
				contents,
				"UI_Apply",
				()=> { foreach(var a in assigns) { a.Apply(); } },
				"UI_Cancel",
				newRoot.Manager.RequestCloseRoot,
				UIRoot.ClickOutsideActions.Close,
				true,
				UINineSlice.Types.Message_Generic);
		}

		/// <summary>
		/// Builds None plus the type's three specialisations, then drops those not unlocked,
		/// walking backwards so removals do not skip entries. Example: a Blacksmith with only
		/// ToolShop unlocked yields [None, ToolShop]; types without a case yield just [None].
		/// </summary>
		static void GetSpecialisations(ShopType shopType, ref List<ShopSpecialisation> listToPopulate)
        {
			if(listToPopulate == null)
            {
				listToPopulate = new List<ShopSpecialisation>();
            }

			listToPopulate.Clear();

			listToPopulate.Add(ShopSpecialisation.None);

			switch (shopType)
            {
				case ShopType.Apothecary:
					listToPopulate.Add(ShopSpecialisation.ExoticCures);
					listToPopulate.Add(ShopSpecialisation.Herbalist);
					listToPopulate.Add(ShopSpecialisation.PotionShop);
					break;
				case ShopType.Blacksmith:
					listToPopulate.Add(ShopSpecialisation.ToolShop);
					listToPopulate.Add(ShopSpecialisation.WeaponsStore);
					listToPopulate.Add(ShopSpecialisation.JewelryStore);
					break;
				case ShopType.GoodsStore:
					listToPopulate.Add(ShopSpecialisation.Bakery);
					listToPopulate.Add(ShopSpecialisation.Fishmonger);
					listToPopulate.Add(ShopSpecialisation.Greengrocer);
					break;
				default:
					break;
			}

			//check they've been unlocked
			for (int i = listToPopulate.Count - 1; i >= 0; i--)
            {
				if(listToPopulate[i] != ShopSpecialisation.None)
                {
					if (!GameStatePlayGame.saveData.PlayerData.HasSpecialisation(listToPopulate[i]))
					{
						listToPopulate.RemoveAt(i);
					}
                }
            }
		}

		/// <summary>
		/// Its order fixes the side-list indexes that Apply converts back into specialisations.
		/// </summary>
		List<ShopSpecialisation> specs;
		/// <summary>
		/// Keyed by shop HomeID, so Apply can look each shop up again.
		/// </summary>
		Dictionary<int,UISideList> sideLists;

		public AssignSpecialisations(UIElementBase parent, ShopType shopType, Point offset, int width) : base(parent, new Rectangle(offset.X,offset.Y,width,0))
		{
			GetSpecialisations(shopType, ref specs);

			List<string> specTxts = new List<string>();

			List<Shop> relevantShops = new List<Shop>();

			foreach (var spec in specs)
            {
				specTxts.Add(TextManager.Get(spec == ShopSpecialisation.None ? "UI_None" : "Text_TU_Name_" + spec.ToString()));
            }

			foreach (int homeId in GameStatePlayGame.saveData.PlayerData.ShopsOwned)
            {
				Shop s = GameStatePlayGame.saveData.GetShopForHomeID(homeId);
				if(s.typeOfShop == shopType)
                {
					relevantShops.Add(s);
                }
            }

			var list = new ElementList(this, Point.Zero, Offset.Width, 4);
			sideLists = new Dictionary<int, UISideList>();
			foreach (var shop in relevantShops)
            {
				// The starting index is the shop's current specialisation, or -1 when that is not
				// in the unlocked list; the change callback does nothing since values are read
				// only in Apply.
				sideLists.Add( shop.HomeID, list.AddSideList(shop.Name, specTxts, SpecialisationIndex(shop.GetSpecialisation()), index => { }));
            }
			// The block's height comes from its lowest child plus 4, which Open uses to stack the
			// next block.
			Offset.Height = list.LowestChildBottom()+4;
		}

		void Set(Shop shop, int index)
        {

        }

		public void Apply()
        {
			foreach (var kvp in sideLists)
            {
				var shop = GameStatePlayGame.saveData.GetShopForHomeID(kvp.Key);
				shop.SetSpecialisation((int)specs[kvp.Value.Value]);
            }

			Manager.RequestCloseRoot();
		}

		/// <summary>
		/// Linear search of specs, returning -1 when absent.
		/// </summary>
		int SpecialisationIndex(ShopSpecialisation specialisation)
        {
			for (int i = 0; i < specs.Count; i++)
            {
				if (specs[i] == specialisation) return i;
            }

			return -1;
        }

	}
}
