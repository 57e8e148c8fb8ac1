using System;
using System.Collections.Generic;

namespace ploggy
{
	public class UnitKillCount
	{
		public UnitType UnitType;
		public int Count;

		/// <summary>
		/// One counter for each UnitType, indexed by its value.
		/// </summary>
		internal static UnitKillCount[] ForEachUnitType()
		{
			var values = Enum.GetValues<UnitType>();
			return Array.ConvertAll(values, u => new UnitKillCount { UnitType = u });
		}
	}

	/// <summary>
	/// One flight of a player, from its aircraft's spawn: the events of its aircraft, its pilot and
	/// whatever sits in the aircraft, in log order.
	/// </summary>
	public class PlayerGameSession
	{
		public Country Country;
		public string Vehicle;
		public List<MissionEvent> AllEvents = new List<MissionEvent>();
		public float PilotDamage;
		public float VehicleDamage;
		internal int AircraftId;
		internal int PilotId;

		public SessionFinishState FinishState
		{
			get
			{
				if (AllEvents.Exists(e => e.Event == MissionEventType.Suicide))
					return SessionFinishState.Suicide;
				if (AllEvents.Exists(e => e is BotDeathEvent && ((BotDeathEvent)e).GetBotType() == UnitType.Vehicles))
					return SessionFinishState.KilledInAction;
				if (AllEvents.Exists(e => e.Event == MissionEventType.LeaveAirplane && ((DeathEvent)e).GetAttackerObject() != null))
					return SessionFinishState.Killed;
				if (AllEvents.Exists(e => e.Event == MissionEventType.LeaveAirplane || e.Event == MissionEventType.EjectAircraft))
					return SessionFinishState.AircraftLeak;
				if (AllEvents.Exists(e => e.Event == MissionEventType.LeaveCockpit))
					return SessionFinishState.OK;
				return SessionFinishState.Null;
			}
		}
	}

	public class PlayerStatsInfo
	{
		public string Name;
		public Country Country;
		public int[] KillDeathCounters = new int[Enum.GetValues<KillDeathType>().Length];
		public UnitKillCount[] KilledUnitsCount = UnitKillCount.ForEachUnitType();

		public int Deaths
		{
			get { return KillDeathCounters[(int)KillDeathType.Locked]; }
		}

		public int[] GetKillDeathCounters()
		{
			return KillDeathCounters;
		}
	}

	public class Player
	{
		public string Name;
		public bool ChangedCountry;
		internal List<PlayerGameSession> Sessions = new List<PlayerGameSession>();

		public Country Country
		{
			get { return GetCurrentGameSession().Country; }
		}

		public PlayerGameSession GetCurrentGameSession()
		{
			return Sessions.Count > 0 ? Sessions[Sessions.Count - 1] : null;
		}

		/// <summary>
		/// The current country, unless the player changed country: then the country of most of
		/// the sessions, Null on a tie.
		/// </summary>
		public Country GetPriorityCountry(CoalitionBind[] countries)
		{
			if (!ChangedCountry)
				return Country;

			var sessionsPerCountry = new int[countries.Length];
			foreach (var session in Sessions)
			{
				int index = Utility.CountryIndex(countries, session.Country);
				if (index != -1)
					sessionsPerCountry[index]++;
			}

			var priorityCountry = Country.Null;
			int most = 0;
			for (int i = 0; i < countries.Length; i++)
			{
				if (sessionsPerCountry[i] > most)
				{
					most = sessionsPerCountry[i];
					priorityCountry = countries[i].country;
				}
				else if (sessionsPerCountry[i] == most)
					priorityCountry = Country.Null;
			}
			return priorityCountry;
		}

		public PlayerStatsInfo GetStats(CoalitionBind[] countries)
		{
			var stats = new PlayerStatsInfo { Name = Name, Country = GetPriorityCountry(countries) };
			var counters = stats.KillDeathCounters;

			foreach (var session in Sessions)
			{
				foreach (var e in session.AllEvents)
				{
					switch (e.Event)
					{
						case MissionEventType.TargetKilled:
						var target = ((KillEvent)e).GetTargetObject();
						var relationship = Utility.GetRelationship(countries, session.Country, target.Country);
						if (relationship == Relationship.Enemy)
							counters[(int)KillDeathType.Enemy]++;
						else if (relationship == Relationship.Friendly)
							counters[(int)KillDeathType.Friend]++;
						else
							counters[(int)KillDeathType.Neutral]++;
						stats.KilledUnitsCount[(int)target.UnitType].Count++;
						break;

						case MissionEventType.LeaveAirplane:
						counters[(int)KillDeathType.NonCombat]++;
						if (((DeathEvent)e).GetAttackerObject() == null)
							counters[(int)KillDeathType.Airborne]++;
						break;

						case MissionEventType.KilledInAction:
						if (((BotDeathEvent)e).GetBotType() == UnitType.Vehicles)
							counters[(int)KillDeathType.Locked]++;
						break;

						case MissionEventType.Suicide: counters[(int)KillDeathType.Suicide]++; break;
						case MissionEventType.TakeOff: counters[(int)KillDeathType.AirBalloon]++; break;
						case MissionEventType.LandingAircraft: counters[(int)KillDeathType.Surfaced]++; break;
						case MissionEventType.EjectAircraft: counters[(int)KillDeathType.United]++; break;
						case MissionEventType.LeaveCockpit: counters[(int)KillDeathType.Accident]++; break;
					}
				}
			}
			return stats;
		}
	}
}
