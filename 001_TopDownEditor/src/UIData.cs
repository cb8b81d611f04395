/*
 * Plain data holder for UI state: deceased pet names, the inventory tab as a point, and the
 * cooking page.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
	public class UIData
	{
		public List<string> DeceasedPets = new List<string>();
		public Microsoft.Xna.Framework.Point InventoryTab;
		public int CookingPage;
	}
}
