/*
 * Provides the in-game mail types: MailBase holds the read flag and date, and GiftMail and
 * ShopMail extend it. XmlInclude lets the serializer write and read either subtype through a
 * MailBase reference. A gift picks a letter template when created, drawing on templates the player
 * has and on the common one. A shop mail gathers weekly brass and reputation totals through
 * AdjustBrass and AdjustRep and turns them into a summary text.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
	[XmlInclude(typeof(GiftMail))]
	[XmlInclude(typeof(ShopMail))]
	public class MailBase
	{
		public bool Read;
		public IngameTime date;

		public MailBase()
		{

		}
	}

	public class GiftMail : MailBase
	{
		/// <summary>
		/// Templates are numbered from 0 to GIFT_MAIL_VARIANTS - 1.
		/// </summary>
		public static int GIFT_MAIL_VARIANTS = 11;
		public int NpcID;
		public Stock gift;
		public int templateID;

		/// <summary>
		/// Each new gift gets a template and today's date, including when the serializer builds one
		/// before filling in saved fields.
		/// </summary>
		public GiftMail() : base()
		{
			templateID = GetSmartRandomTemplate();
			date = new IngameTime();
		}

		/// <summary>
		/// Template 2 is always allowed, so the list is never empty and the random pick always has
		/// a choice.
		/// </summary>
		private int GetSmartRandomTemplate()
		{
			List<int> templatesToChooseFrom = new List<int>();
			for (int i = 0; i < GIFT_MAIL_VARIANTS; i++)
			{
				if (IsCommonGiftMailTemplate(i)
					|| GameStatePlayGame.saveData.PlayerData.HasGiftMailOfID(i))
				{
					templatesToChooseFrom.Add(i);
				}
			}
			return templatesToChooseFrom[BaseGame.randgenerator.Next(templatesToChooseFrom.Count)];
		}

		private bool IsCommonGiftMailTemplate(int i)
		{
			return i == 2;
		}

		internal string GetTitle()
		{
			if (SimManager.PermanentSimLookup.ContainsKey(NpcID))
			{
				return "Gift from " + SimManager.PermanentSimLookup[NpcID].Name;
			}
			return "Gift mail";
		}

		/// <summary>
		/// Template IDs start at 0 and file names at 1, so template 0 becomes "Letter_Gift1".
		/// </summary>
		internal string GetFilename()
		{
			return "Letter_Gift" + ( templateID + 1);
		}
	}

	/// <summary>
	/// Unlike GiftMail, the constructor does not set date, so date must be assigned before GetTitle
	/// or GetParagraphs, which both read it.
	/// </summary>
	public class ShopMail : MailBase
	{
		[XmlAttribute]
		public int shopID;
		[XmlAttribute]
		public int madeBrass;
		[XmlAttribute]
		public int madeTips;
		[XmlAttribute]
		public int lostBrass;
		[XmlAttribute]
		public int madeRep;
		[XmlAttribute]
		public int lostRep;
		[XmlAttribute]
		public int itemsSold;
		[XmlAttribute]
		public int salary;
		
		
		public int balanceBrass
		{
			get { return madeBrass - lostBrass; }
		}
		public int balanceRep
		{
			get { return madeRep - lostRep; }
		}

		/// <summary>
		/// The shop is looked up from shopID on every access and is not cached.
		/// </summary>
		public Shop shop
		{
			get
			{
				return GameStatePlayGame.saveData.GetShopForHomeID(shopID);
			}
		}

		public ShopMail() : base()
		{
		}

		/// <summary>
		/// Gains add to madeRep and losses add their size to lostRep, so both totals stay positive;
		/// AdjustRep(-5) raises lostRep by 5, and 0 changes nothing.
		/// </summary>
		internal void AdjustRep(int rep)
		{
			if (rep > 0)
			{
				madeRep += rep;
			}
			else
			{
				lostRep -= rep;
			}
		}

		internal void AdjustBrass(int brassChange)
		{
			if (brassChange > 0)
			{
				madeBrass += brassChange;
			}
			else
			{
				lostBrass -= brassChange;
			}
		}

		internal IEnumerable<string> GetParagraphs()
		{
			List<string> result = new List<string>();

			result.Add("Hello, here is your weekly business summary for");
			result.Add(shop.Name + " - " + date.GetWeekAndSeason());

			result.Add("Income & Outgoings");
			// A "+" is added only for positive balances; negative values carry their own minus
			// sign and zero is shown as plain 0.
			result.Add(string.Format("Sales {0}b Tips {1}b\nSpent {2}b (including {3}b on salary)\nBalance {4}{5}b.\n\nReputation\nGained: {6}\nLost: {7}\nBalance:{8}{9}.\n\nYours sincerely\nA Tinker & Co - Uncharted Accountants",
				madeBrass, madeTips, lostBrass, salary, balanceBrass > 0 ? "+":"", balanceBrass,
				madeRep, lostRep, balanceRep > 0 ? "+":"", balanceRep));
			return result;
		}

		internal string GetTitle()
		{
			return "Account summary for " + shop.Name + " - " + date.GetWeekAndSeason();
		}
	}
}
