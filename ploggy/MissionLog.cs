using System;
using System.Collections.Generic;
using System.Globalization;

namespace ploggy
{
	public class CountryFrag
	{
		public Country Country;
		public int Frags;
		public UnitKillCount[] UnitTypes = UnitKillCount.ForEachUnitType();
	}

	public class MissionStats
	{
		public CountryFrag[] FragPerCountry;
	}

	public class ExportOptions
	{
		public bool ExportAllPlayers;
		public bool ExportInteresting;
	}

	/// <summary>
	/// The mission as the log tells it, read entry by entry in log order.
	/// </summary>
	public class MissionLog
	{
		public DateTime MissionTime;
		public MissionType MissionType;
		public CoalitionBind[] MissionCountries;
		public MissionStats MissionStats;
		public Player[] AllPlayers;
		public List<DeathSourceClassifier> DeadStats = new List<DeathSourceClassifier>();

		GameObjectsData gameData;
		Dictionary<int, MissionObject> objects = new Dictionary<int, MissionObject>();
		Dictionary<MissionObject, List<DamageEvent>> damages = new Dictionary<MissionObject, List<DamageEvent>>();
		List<Player> players = new List<Player>();
		List<PlayerGameSession> sessions = new List<PlayerGameSession>();

		public MissionLog(LogFile logFile, GameObjectsData gameData)
		{
			this.gameData = gameData;
			foreach (var entry in logFile.Entries)
			{
				switch (entry.AType)
				{
					case 0: MissionStart(entry); break;
					case 1: Hit(entry); break;
					case 2: Damage(entry); break;
					case 3: Kill(entry); break;
					case 4: PlayerMissionEnd(entry); break;
					case 5: AddEvent(FindSession(entry.GetInt("PID")), new MissionEvent { Event = MissionEventType.TakeOff, Timestamp = entry.Timestamp }); break;
					case 6: AddEvent(FindSession(entry.GetInt("PID")), new LandingEvent { Event = MissionEventType.LandingAircraft, Timestamp = entry.Timestamp, Position = entry.GetPosition() }); break;
					case 7: EveryPlayer(() => new MissionEvent { Event = MissionEventType.MissionFinish, Timestamp = entry.Timestamp }); break;
					case 8: Objective(entry); break;
					case 10: PlayerAircraft(entry); break;
					case 12: Spawn(entry); break;
					case 18: AddEvent(FindSession(entry.GetInt("BOTID")), new EjectEvent { Event = MissionEventType.EjectAircraft, Timestamp = entry.Timestamp, Position = entry.GetPosition() }); break;
				}
			}
			AllPlayers = players.ToArray();
		}

		public MissionObject GetObjectEvenIfInactive(int id)
		{
			return objects.GetValueOrDefault(id);
		}

		public Player GetSinglePlayer()
		{
			return AllPlayers.Length > 0 ? AllPlayers[0] : null;
		}

		public Dictionary<string, object> GetExportData(ExportOptions options)
		{
			var data = new Dictionary<string, object>();
			data["MissionInfo"] = new { MissionType, MissionTime, MissionCountries };
			data["MissionStats"] = MissionStats;
			if (options.ExportAllPlayers)
				data["AllPlayers"] = Array.ConvertAll(AllPlayers, p => p.GetStats(MissionCountries));
			if (options.ExportInteresting)
				data["DeadStats"] = DeadStats;
			return data;
		}

		/// <summary>
		/// The session an object belongs to: the one whose aircraft or pilot it is, or whose aircraft
		/// its parent chain reaches (a gunner through its turret).
		/// </summary>
		PlayerGameSession FindSession(int id)
		{
			while (id != -1)
			{
				var session = sessions.FindLast(s => s.AircraftId == id || s.PilotId == id);
				if (session != null)
					return session;
				var obj = GetObjectEvenIfInactive(id);
				id = obj != null ? obj.ParentId : -1;
			}
			return null;
		}

		static void AddEvent(PlayerGameSession session, MissionEvent e)
		{
			if (session != null)
				session.AllEvents.Add(e);
		}

		void EveryPlayer(Func<MissionEvent> makeEvent)
		{
			foreach (var player in players)
				AddEvent(player.GetCurrentGameSession(), makeEvent());
		}

		void MissionStart(LogEntry entry)
		{
			var date = entry.Values.GetValueOrDefault("GDate", "") + " " + entry.Values.GetValueOrDefault("GTime", "");
			DateTime.TryParseExact(date, "yyyy.M.d H:m:s", CultureInfo.InvariantCulture, DateTimeStyles.None, out MissionTime);
			MissionType = (MissionType)entry.GetInt("GType");

			// CNTRS:0:0,101:1,201:2 binds each country to its coalition.
			var countries = new List<CoalitionBind>();
			foreach (var pair in entry.Values.GetValueOrDefault("CNTRS", "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				var codes = (pair + ":").Split(':');
				countries.Add(new CoalitionBind { country = (Country)LogEntry.ParseInt(codes[0]), coalition = (Coalition)LogEntry.ParseInt(codes[1]) });
			}
			MissionCountries = countries.ToArray();
			MissionStats = new MissionStats { FragPerCountry = countries.ConvertAll(c => new CountryFrag { Country = c.country }).ToArray() };
		}

		void Spawn(LogEntry entry)
		{
			var obj = new MissionObject();
			obj.ObjectId = entry.GetInt("ID");
			obj.ParentId = entry.GetInt("PID");
			obj.Type = entry.Values.GetValueOrDefault("TYPE", "");
			obj.Name = entry.Values.GetValueOrDefault("NAME", "");
			obj.Country = (Country)entry.GetInt("COUNTRY");
			obj.UnitType = gameData.GetUnitType(obj.Type);
			obj.MissionObjectType = obj.UnitType == UnitType.Bot ? MissionObjectType.Pilot : MissionObjectType.Vehicle;
			objects[obj.ObjectId] = obj;
		}

		void PlayerAircraft(LogEntry entry)
		{
			var name = entry.Values.GetValueOrDefault("NAME", "");
			var player = players.Find(p => p.Name == name);
			if (player == null)
			{
				player = new Player { Name = name };
				players.Add(player);
			}
			var previous = player.GetCurrentGameSession();

			var session = new PlayerGameSession();
			session.Country = (Country)entry.GetInt("COUNTRY");
			session.Vehicle = entry.Values.GetValueOrDefault("TYPE", "");
			session.AircraftId = entry.GetInt("PLID");
			session.PilotId = entry.GetInt("PID");
			session.AllEvents.Add(Ammunition(entry));
			session.AllEvents.Add(new MissionEvent { Event = MissionEventType.MissionStarted, Timestamp = entry.Timestamp });
			if (previous != null && previous.Country != session.Country)
			{
				player.ChangedCountry = true;
				session.AllEvents.Add(new MissionEvent { Event = MissionEventType.ChangedCountry, Timestamp = entry.Timestamp });
			}
			player.Sessions.Add(session);
			sessions.Add(session);
		}

		static AmmunitionStatsEvent Ammunition(LogEntry entry)
		{
			var ammo = new AmmunitionStatsEvent { Event = MissionEventType.AmmunitionStat, Timestamp = entry.Timestamp };
			ammo.Bullets = entry.GetInt("BUL");
			ammo.Shells = entry.GetInt("SH");
			ammo.Bombs = entry.GetInt("BOMB");
			ammo.Rockets = entry.GetInt("RCT");
			ammo.Fuel = entry.GetFloat("FUEL");
			return ammo;
		}

		void PlayerMissionEnd(LogEntry entry)
		{
			var session = FindSession(entry.GetInt("PLID"));
			AddEvent(session, Ammunition(entry));
			AddEvent(session, new MissionEvent { Event = MissionEventType.LeaveCockpit, Timestamp = entry.Timestamp });
		}

		void Hit(LogEntry entry)
		{
			var attacker = GetObjectEvenIfInactive(entry.GetInt("AID"));
			AddEvent(FindSession(entry.GetInt("TID")), new GotHitEvent { Event = MissionEventType.GotHit, Timestamp = entry.Timestamp, Attacker = attacker });
		}

		void Damage(LogEntry entry)
		{
			var attacker = GetObjectEvenIfInactive(entry.GetInt("AID"));
			var target = GetObjectEvenIfInactive(entry.GetInt("TID"));
			if (target == null)
				return;

			float damage = entry.GetFloat("DMG");
			var position = entry.GetPosition();
			var targetSession = FindSession(target.ObjectId);
			var attackerSession = attacker != null ? FindSession(attacker.ObjectId) : null;

			if (targetSession != null)
			{
				targetSession.AllEvents.Add(new GotDamageEvent { Event = MissionEventType.GotDamage, Timestamp = entry.Timestamp, Attacker = attacker, Target = target, Position = position, Damage = damage });
				if (target.ObjectId == targetSession.AircraftId)
					targetSession.VehicleDamage += damage;
				else if (target.ObjectId == targetSession.PilotId)
					targetSession.PilotDamage += damage;
			}
			if (attackerSession != null && attackerSession != targetSession)
				attackerSession.AllEvents.Add(new DamageEvent { Event = MissionEventType.TargetDamage, Timestamp = entry.Timestamp, Attacker = attacker, Target = target, Position = position, Damage = damage });

			// Every damage is kept for the target, to credit a kill that names no attacker.
			if (!damages.ContainsKey(target))
				damages[target] = new List<DamageEvent>();
			damages[target].Add(new DamageEvent { Timestamp = entry.Timestamp, Attacker = attacker, Target = target, Damage = damage });
		}

		void Kill(LogEntry entry)
		{
			int attackerId = entry.GetInt("AID");
			int targetId = entry.GetInt("TID");
			var target = GetObjectEvenIfInactive(targetId);
			if (target == null)
				return;

			target.Position = entry.GetPosition();
			var deathnote = new Deathnote(target, GetObjectEvenIfInactive(attackerId), entry.Timestamp, damages.GetValueOrDefault(target));
			DeadStats.Add(deathnote);
			var killer = deathnote.GetKillerObject();

			if (killer != null && killer != target)
			{
				int index = Utility.CountryIndex(MissionCountries, killer.Country);
				if (index != -1)
				{
					MissionStats.FragPerCountry[index].Frags++;
					MissionStats.FragPerCountry[index].UnitTypes[(int)target.UnitType].Count++;
				}
			}

			var killerSession = killer != null ? FindSession(killer.ObjectId) : null;
			var targetSession = FindSession(targetId);
			if (killerSession != null && killerSession != targetSession)
				killerSession.AllEvents.Add(new KillEvent { Event = MissionEventType.TargetKilled, Timestamp = entry.Timestamp, Attacker = killer, Target = target, Position = target.Position });

			if (targetSession == null)
				return;
			if (attackerId == targetId)
				targetSession.AllEvents.Add(new SuicideEvent { Event = MissionEventType.Suicide, Timestamp = entry.Timestamp, Target = target, Position = target.Position });
			else if (targetId == targetSession.AircraftId)
				targetSession.AllEvents.Add(new DeathEvent { Event = MissionEventType.LeaveAirplane, Timestamp = entry.Timestamp, Attacker = killer, Target = target, Position = target.Position });
			else if (target.MissionObjectType == MissionObjectType.Pilot)
				targetSession.AllEvents.Add(new BotDeathEvent { Event = MissionEventType.KilledInAction, Timestamp = entry.Timestamp, Target = target, Parent = GetObjectEvenIfInactive(target.ParentId), Position = target.Position });
		}

		void Objective(LogEntry entry)
		{
			EveryPlayer(() => new MissionObjectiveEvent
			{
				Event = MissionEventType.ObjectiveCompleted,
				Timestamp = entry.Timestamp,
				Coalition = (Coalition)entry.GetInt("COAL"),
				ObjectiveType = (ObjectiveType)entry.GetInt("TYPE"),
				Completed = entry.GetInt("RES") == 1,
				MissionObjectiveId = entry.GetInt("OBJID"),
			});
		}
	}
}
