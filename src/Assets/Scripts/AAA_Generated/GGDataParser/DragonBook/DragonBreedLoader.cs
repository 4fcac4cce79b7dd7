/*
 * Reads breed rows from the given data files through ExcelTextDatabase and turns each row, in
 * order, into a DragonBreed.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons.DragonBook
{
	public static class DragonBreedLoader
	{
		public const string FILE_MAIN = "_Data_Breeds";
		public const string FILE_EVENT = "_Data_Breeds_Event";

		/// <summary>
		/// Enum.Parse throws when a Type or Rarity cell names no member of its enum, and the casts
		/// throw on cells of another type, so one bad row stops the whole load.
		/// </summary>
		public static DragonBreed[] Load(params string[] filenames)
		{
			var data = new List<DragonBreed>();
			ExcelTextDatabase db = new ExcelTextDatabase(filenames);
			foreach (ExcelRow row in db.Rows)
			{
				data.Add(new DragonBreed
				{
					 id = (string) row["Breed Chain ID"],
					 type = (MonsterTypeID) Enum.Parse(typeof(MonsterTypeID), (string) row["Type"]),
					 rarity = (RarityID) Enum.Parse(typeof(RarityID), (string) row["Rarity"]),
					 sortOrder = (int) row["Sort Order"],
					 shortNameKey = (string) row["Short Name Key"]
				});
			}
			return data.ToArray();
		}
	}
}
