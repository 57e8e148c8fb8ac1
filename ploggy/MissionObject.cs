using System.Collections.Generic;

namespace ploggy
{
	public struct Position3d
	{
		public float X;
		public float Y;
		public float Z;

		public Position3d(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public struct CoalitionBind
	{
		public Country country;
		public Coalition coalition;
	}

	public class MissionObject
	{
		public int ObjectId;
		public int ParentId;
		public string Type;
		public string Name;
		public Country Country;
		public UnitType UnitType;
		public MissionObjectType MissionObjectType;
		public Position3d Position;

		public override string ToString()
		{
			return Type;
		}
	}

	/// <summary>
	/// The UnitType of a game object's TYPE, as GameObjects.json names it.
	/// </summary>
	public class GameObjectsData
	{
		Dictionary<string, UnitType> unitTypes;

		public GameObjectsData(Dictionary<string, UnitType> unitTypes)
		{
			this.unitTypes = unitTypes;
		}

		public UnitType GetUnitType(string type)
		{
			if (type.StartsWith("Bot"))
				return UnitType.Bot;
			return unitTypes.GetValueOrDefault(type, UnitType.Null);
		}
	}
}
