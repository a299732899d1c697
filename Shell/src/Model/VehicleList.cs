/*
 * The kiosk's vehicle lists, written as XML for the kiosk pages: the items and the order in which
 * they are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shell.Model
{
	public enum KioskContextType { FranchiseHome }

	public class KioskContent
	{
		public Shell.Classes.Globals.MediaFileSingle Background { get; set; }
	}

	public class VehicleListItem
	{
		public string License { get; set; }
		public string BackgroundImageFilePath { get; set; }
		public string videoClipPath { get; set; }
		public string thumbnailHint { get; set; }
		public string trackingType { get; set; }
		public string ExtAppId { get; set; }
		public bool iShowroomConsistentPing { get; set; }
		public string Index { get; set; }
	}

	public class VehicleListOrder
	{
		static readonly Random random = new Random();

		public List<VehicleListItem> Items { get; set; } = new List<VehicleListItem>();
		/// <summary>How many of the first items are shown in random order: 0 keeps the order.</summary>
		public int ShuffleMode { get; set; }
		/// <summary>The item indexes in the order they are shown.</summary>
		public List<int> RandomList { get; set; } = new List<int>();

		public void initializeRandomList()
		{
			RandomList = Enumerable.Range(0, Items.Count).ToList();
			for (int i = Math.Min(ShuffleMode, Items.Count) - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				(RandomList[i], RandomList[j]) = (RandomList[j], RandomList[i]);
			}
		}
	}
}
