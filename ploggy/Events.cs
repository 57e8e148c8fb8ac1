using System;

namespace ploggy
{
	public class MissionEvent
	{
		public MissionEventType Event;
		public TimeSpan Timestamp;
	}

	/// <summary>
	/// An event about objects: who attacked, who was the target, and where.
	/// </summary>
	public class ObjectEvent : MissionEvent
	{
		public MissionObject Attacker;
		public MissionObject Target;
		public Position3d Position;

		public MissionObject GetAttackerObject()
		{
			return Attacker;
		}

		public MissionObject GetTargetObject()
		{
			return Target;
		}
	}

	public class DamageEvent : ObjectEvent
	{
		public float Damage;
	}

	public class GotDamageEvent : DamageEvent
	{
	}

	public class GotHitEvent : ObjectEvent
	{
	}

	public class KillEvent : ObjectEvent
	{
	}

	public class DeathEvent : ObjectEvent
	{
	}

	public class SuicideEvent : ObjectEvent
	{
	}

	public class EjectEvent : ObjectEvent
	{
	}

	public class LandingEvent : ObjectEvent
	{
	}

	public class BotDeathEvent : ObjectEvent
	{
		public MissionObject Parent;

		/// <summary>
		/// Vehicles for a bot that sits in an aircraft (the pilot), else its parent's UnitType
		/// (a gunner in a turret), Null without a parent.
		/// </summary>
		public UnitType GetBotType()
		{
			if (Parent == null)
				return UnitType.Null;
			switch (Parent.UnitType)
			{
				case UnitType.Air:
				case UnitType.Fighters:
				case UnitType.Bombers:
				return UnitType.Vehicles;
			}
			return Parent.UnitType;
		}
	}

	public class AmmunitionStatsEvent : MissionEvent
	{
		public int Bullets;
		public int Shells;
		public int Bombs;
		public int Rockets;
		public float Fuel;
	}

	public class MissionObjectiveEvent : MissionEvent
	{
		public Coalition Coalition;
		public ObjectiveType ObjectiveType;
		public bool Completed;
		public int MissionObjectiveId;
	}
}
