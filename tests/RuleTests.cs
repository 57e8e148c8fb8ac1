using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ploggy;
using Xunit;

namespace tests
{
	public class RuleTests
	{
		/// <summary>
		/// A dogfight where player A flies aircraft 1 (pilot 2, gunner 4 in turret 3); 9 is an enemy.
		/// </summary>
		static MissionLog Log(params string[] lines)
		{
			Deathnote.GroundFilterMaxSeconds = 30;
			Deathnote.MinValidDamage = 0.35f;
			var header = new[] {
				"T:0 AType:0 GType:2 CNTRS:0:0,101:1,201:2",
				"T:1 AType:12 ID:1 TYPE:Yak COUNTRY:101 NAME:A PID:-1",
				"T:1 AType:12 ID:2 TYPE:BotPilot COUNTRY:101 NAME:P PID:1",
				"T:1 AType:12 ID:3 TYPE:Turret COUNTRY:101 NAME:T PID:1",
				"T:1 AType:12 ID:4 TYPE:BotGunner COUNTRY:101 NAME:G PID:3",
				"T:1 AType:12 ID:9 TYPE:Bf COUNTRY:201 NAME:E PID:-1",
				"T:1 AType:10 PLID:1 PID:2 NAME:A TYPE:Yak COUNTRY:101",
			};
			var path = Path.GetTempFileName();
			File.WriteAllLines(path, header.Concat(lines.SelectMany(l => l.Split('|'))));
			var gameData = new GameObjectsData(new Dictionary<string, UnitType> { ["Yak"] = UnitType.Fighters });
			return new MissionLog(LogFile.Parse(path, false), gameData);
		}

		[Theory]
		[InlineData("T:9 AType:3 AID:1 TID:1", SessionFinishState.Suicide)]
		[InlineData("T:9 AType:3 AID:9 TID:2", SessionFinishState.KilledInAction)]
		[InlineData("T:8 AType:18 BOTID:2|T:9 AType:3 AID:9 TID:1", SessionFinishState.Killed)]
		[InlineData("T:9 AType:3 AID:-1 TID:1", SessionFinishState.AircraftLeak)]
		[InlineData("T:9 AType:3 AID:9 TID:4|T:10 AType:4 PLID:1 PID:2", SessionFinishState.OK)]
		[InlineData("T:9 AType:7", SessionFinishState.Null)]
		public void FinishStateTakesTheFirstRuleThatHolds(string lines, SessionFinishState expected)
		{
			Assert.Equal(expected, Log(lines).GetSinglePlayer().GetCurrentGameSession().FinishState);
		}

		[Fact]
		public void GunnerEventsReachTheSessionThroughTheTurret()
		{
			var session = Log("T:5 AType:2 DMG:0.5 AID:9 TID:4", "T:9 AType:3 AID:9 TID:4", "T:9 AType:3 AID:9 TID:2").GetSinglePlayer().GetCurrentGameSession();

			Assert.Contains(session.AllEvents, e => e.Event == MissionEventType.GotDamage);
			var botTypes = session.AllEvents.OfType<BotDeathEvent>().Select(e => e.GetBotType());
			Assert.Equal(new[] { UnitType.Null, UnitType.Vehicles }, botTypes);
			Assert.Equal(0, session.PilotDamage + session.VehicleDamage);
		}

		[Theory]
		[InlineData("0.5", 1500, true)]
		[InlineData("0.5", 1700, false)]
		[InlineData("0.3", 1500, false)]
		public void FallIsCreditedToTheRecentHeavyAttacker(string damage, int killTick, bool credited)
		{
			var log = Log("T:100 AType:2 DMG:" + damage + " AID:9 TID:1", "T:" + killTick + " AType:3 AID:-1 TID:1");

			var killer = log.DeadStats.Single().GetKillerObject();
			Assert.Equal(credited ? 9 : (int?)null, killer?.ObjectId);
			Assert.Equal(credited ? 1 : 0, log.MissionStats.FragPerCountry[2].UnitTypes[(int)UnitType.Fighters].Count);
			Assert.Equal(credited ? SessionFinishState.Killed : SessionFinishState.AircraftLeak, log.GetSinglePlayer().GetCurrentGameSession().FinishState);
		}

		[Theory]
		[InlineData("", Country.USSR)]
		[InlineData("201|201", Country.Germany)]
		[InlineData("201", Country.Null)]
		public void PriorityCountryIsTheCountryOfMostSessions(string countries, Country expected)
		{
			var sessions = countries.Split('|', StringSplitOptions.RemoveEmptyEntries).Select((c, i) => "T:5 AType:10 PLID:" + (20 + i) + " PID:-1 NAME:A TYPE:Bf COUNTRY:" + c);
			var log = Log(sessions.ToArray());

			Assert.Equal(expected, log.GetSinglePlayer().GetPriorityCountry(log.MissionCountries));
		}
	}
}
