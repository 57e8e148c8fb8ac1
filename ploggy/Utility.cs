using System;

namespace ploggy
{
	public static class Utility
	{
		public static int CountryIndex(CoalitionBind[] countries, Country country)
		{
			return countries == null ? -1 : Array.FindIndex(countries, c => c.country == country);
		}

		public static Coalition GetCountryCoalition(CoalitionBind[] countries, Country country)
		{
			int index = CountryIndex(countries, country);
			return index == -1 ? Coalition.Null : countries[index].coalition;
		}

		public static Relationship GetRelationship(CoalitionBind[] countries, Country a, Country b)
		{
			var coalitionA = GetCountryCoalition(countries, a);
			var coalitionB = GetCountryCoalition(countries, b);
			if (coalitionA == Coalition.Null || coalitionB == Coalition.Null)
				return Relationship.Neutral;
			return coalitionA == coalitionB ? Relationship.Friendly : Relationship.Enemy;
		}

		/// <summary>
		/// The whole 10 km of Z as letters, counted as spreadsheet columns are (0 A, 25 Z, 26 AA),
		/// then the whole 10 km of X: Z 235000, X 125000 gives X12.
		/// </summary>
		public static string GetMapSquareFromPosition(Position3d position)
		{
			var letters = "";
			for (int n = (int)(position.Z / 10000) + 1; n > 0; n = (n - 1) / 26)
				letters = (char)('A' + (n - 1) % 26) + letters;
			return letters + (int)(position.X / 10000);
		}

		public static bool IsSingleMissionType(MissionType missionType)
		{
			switch (missionType)
			{
				case MissionType.Cooperative:
				case MissionType.Dogfight:
				case MissionType.CaptureTheFlag:
				return false;
			}
			return true;
		}
	}
}
