/*
 * Takes a mission log path from the command line, parses it with LogFile, joins it with the
 * object-to-unit-type map read from GameObjects.json, and builds a MissionLog. It writes two
 * indented JSON exports next to the working directory, then prints a colored console report. For
 * single-player mission types the report is one pilot's flight diary and remarks; otherwise it is
 * a per-country frag table followed by a per-player table. The console's foreground and background
 * colors are shared state that every printing method sets and resets. The static field tables fix
 * the player column order, which must stay in step with the header text in PrintPlayersHeader.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using ploggy;

namespace plog
{
	/// <summary>
	/// Pairs a unit type with the composite format used to print its kill count; DumpPlayers writes
	/// one cell per item in array order, so array order is column order.
	/// </summary>
	struct UnitTypeHighlightItem
	{
		/// <summary>
		/// Cast to int, this indexes PlayerStatsInfo.KilledUnitsCount.
		/// </summary>
		public UnitType unitType;
		public string format;

		public UnitTypeHighlightItem(UnitType unitType, string format)
		{
			this.unitType = unitType;
			this.format = format;
		}
	}

	/// <summary>
	/// Kill/death counterpart of UnitTypeHighlightItem, used for the left-hand counter columns of
	/// the player table.
	/// </summary>
	struct KillDeathHighlightItem
	{
		/// <summary>
		/// Cast to int, this indexes the array returned by GetKillDeathCounters.
		/// </summary>
		public KillDeathType deathType;
		public string format;

		public KillDeathHighlightItem(KillDeathType deathType, string format)
		{
			this.deathType = deathType;
			this.format = format;
		}
	}

	class MainClass
	{
		/// <summary>
		/// Right-hand player columns, matched by position to "PF PA PB AAA FPT ART TNK VEH TRT BOT
		/// STATIC" in the header. Width 4 matches labels such as "  PF", so a count of 12 prints as
		/// "  12"; reordering here means editing the header string too.
		/// </summary>
		static UnitTypeHighlightItem[] playerUnitFields = new UnitTypeHighlightItem[] {
			new UnitTypeHighlightItem(UnitType.Air, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Fighters, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Bombers, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.AAA, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Boats, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Artillery, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Tanks, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Vehicles, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Trains, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Bot, "{0,4}"),
			new UnitTypeHighlightItem(UnitType.Static, "{0,5}  "),
		};

		/// <summary>
		/// Left-hand player counters in three groups; the two extra spaces after Suicide, Accident
		/// and NonCombat reproduce the wider gaps between header groups "K G V O", "FL CR LD EJ LM"
		/// and "DE VL". Each cell is three characters wide, matching labels like "  G".
		/// </summary>
		static KillDeathHighlightItem[] playerKillFields = new KillDeathHighlightItem[] {
			new KillDeathHighlightItem(KillDeathType.Enemy, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.Friend, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.Neutral, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.Suicide, "{0,3}  "),

			new KillDeathHighlightItem(KillDeathType.AirBalloon, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.Airborne, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.Surfaced, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.United, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.Accident, "{0,3}  "),

			new KillDeathHighlightItem(KillDeathType.Locked, "{0,3}"),
			new KillDeathHighlightItem(KillDeathType.NonCombat, "{0,3}  "),
		};

		/// <summary>
		/// Deserializes GameObjects.json, opened relative to the current working directory, as a
		/// flat JSON object whose values are UnitType names. StringEnumConverter lets those values
		/// be written as names rather than numbers.
		/// </summary>
		static GameObjectsData LoadGameData()
		{
			Dictionary<string, UnitType> gameobjectsGroupping = null;
			
			var jsonSerializer = new JsonSerializer();
			jsonSerializer.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());

			using (StreamReader sr = new StreamReader("GameObjects.json"))
			using (JsonReader reader = new JsonTextReader(sr))
			{
				gameobjectsGroupping = jsonSerializer.Deserialize<Dictionary<string, UnitType>>(reader);
			}

			// The map is handed to GameObjectsData, which Main passes to MissionLog to classify
			// objects.
			return new GameObjectsData(gameobjectsGroupping);
		}

		/// <summary>
		/// Writes any object as indented JSON to filename; StreamWriter creates the file or
		/// overwrites an existing one. Enums are written as names, and null properties are kept as
		/// explicit nulls.
		/// </summary>
		static void SerializeToJson(object obj, string filename)
		{
			var jsonSerializer = new JsonSerializer();
			jsonSerializer.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
			jsonSerializer.NullValueHandling = NullValueHandling.Include;
			jsonSerializer.Formatting = Formatting.Indented;
		
			using (StreamWriter sw = new StreamWriter(filename))
			using (JsonWriter writer = new JsonTextWriter(sw))
			{
				jsonSerializer.Serialize(writer, obj);
			}
		}

		/// <summary>
		/// Chooses a row background from a coalition; highlight selects the brighter variant, so
		/// Axis gives DarkRed normally and Red when highlighted.
		/// </summary>
		static ConsoleColor CoalitionColor(Coalition coalition, bool highlight = false)
		{
			switch (coalition)
			{
				case Coalition.Null:
				return !highlight ? ConsoleColor.Black : ConsoleColor.DarkGray;
				case Coalition.Axis:
				return !highlight ? ConsoleColor.DarkRed : ConsoleColor.Red;
				case Coalition.Allies:
				return !highlight ? ConsoleColor.DarkBlue : ConsoleColor.Blue;
			}
			// Reached for Mixed and any other coalition value not listed above.
			return ConsoleColor.Black;
		}

		/// <summary>
		/// Prints one row per mission country with its total frags and its kills per unit type,
		/// colored by coalition.
		/// </summary>
		public static void DumpCountries(MissionLog missionLog)
		{
			var matchCountries = missionLog.MissionCountries;
			// With no countries even the header is skipped.
			if (matchCountries == null)
				return;

			Console.BackgroundColor = ConsoleColor.DarkGray;
			Console.ForegroundColor = ConsoleColor.White;
			// Label widths mirror the Write calls below: 13 for the country, 9 for Total, 5 for
			// the first unit column, 4 for the rest, and 7 each for STATIC and UNKNOWN.
			Console.Write("      Country      Total  PF  PA  PB AAA FPT ART TNK VEH TRT BOT STATIC UNKNOWN");
			Console.BackgroundColor = ConsoleColor.Black;
			Console.WriteLine();

			for (int i = 0; i < matchCountries.Length; i++)
			{
				var mc = matchCountries[i];
				// Rows for a Null country or a Mixed coalition are skipped, but the header has
				// already been printed.
				if (mc.country == Country.Null || mc.coalition == Coalition.Mixed)
					continue;

				Console.ForegroundColor = ConsoleColor.White;
				Console.BackgroundColor = CoalitionColor(mc.coalition);

				// FragPerCountry is indexed by the position that CountryIndex finds in
				// MissionCountries, so the two arrays share indexing; a country that is not found
				// (-1) is skipped.
				int countryIndex = Utility.CountryIndex(missionLog.MissionCountries, mc.country);
				if (countryIndex == -1)
					continue;

				var countryFrag = missionLog.MissionStats.FragPerCountry[countryIndex];
				
				Console.Write("{0,13}{1,9}", mc.country, countryFrag.Frags);
				Console.Write("{0,5}", countryFrag.UnitTypes[(int)UnitType.Air].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Fighters].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Bombers].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.AAA].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Boats].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Artillery].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Tanks].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Vehicles].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Trains].Count);
				Console.Write("{0,4}", countryFrag.UnitTypes[(int)UnitType.Bot].Count);
				Console.Write("{0,7}", countryFrag.UnitTypes[(int)UnitType.Static].Count);
				// Kills whose unit type is Null are reported in the UNKNOWN column.
				Console.Write("{0,7}", countryFrag.UnitTypes[(int)UnitType.Null].Count);

				// The background is reset before the line break, so the coalition color does not
				// carry over into the line break or into later output.
				Console.BackgroundColor = ConsoleColor.Black;
				Console.WriteLine();
			}

			Console.WriteLine();
		}

		/// <summary>
		/// Shared header printed both above and below the player table; its labels line up with the
		/// widths in playerKillFields and playerUnitFields.
		/// </summary>
		public static void PrintPlayersHeader()
		{
			Console.BackgroundColor = ConsoleColor.DarkGray;
			Console.ForegroundColor = ConsoleColor.White;
			Console.Write("                    Name         Country   K  G  V  O   FL CR LD EJ LM   DE VL  |  PF  PA  PB AAA FPT ART TNK VEH TRT BOT STATIC");
			Console.BackgroundColor = ConsoleColor.Black;
			Console.WriteLine();
		}

		/// <summary>
		/// Works in two passes: the first caches each player's stats and picks one player per
		/// coalition to highlight, and the second prints a row per player.
		/// </summary>
		public static void DumpPlayers(MissionLog missionLog)
		{
			var matchCountries = missionLog.MissionCountries;
			// Missing countries return before the header; missing AllPlayers returns after
			// printing the header only.
			if (matchCountries == null)
				return;

			PrintPlayersHeader();

			var allPlayers = missionLog.AllPlayers;
			if (allPlayers == null)
				return;
			
			// Both arrays are indexed by the Coalition value cast to int; a priorityIndex of -1
			// means no player has been chosen for that slot.
			int[] priorityCount = new int[3];
			int[] priorityIndex = new int[3];
			PlayerStatsInfo[] stats = new PlayerStatsInfo[allPlayers.Length];

			for(int i = 0; i < priorityIndex.Length; i++)
				priorityIndex[i] = -1;
	
			for (int i = 0; i < allPlayers.Length; i++)
			{
				// Stats are cached so the second pass reuses them instead of recomputing.
				stats[i] = allPlayers[i].GetStats(missionLog.MissionCountries);
				var statsValues = stats[i].GetKillDeathCounters();

				var priorityCountry = allPlayers[i].GetPriorityCountry(matchCountries);
				int coalitionIndex = (int)Utility.GetCountryCoalition(matchCountries, priorityCountry);
				// Players whose coalition value falls outside the three slots take no part in the
				// selection.
				if (coalitionIndex < 0 || coalitionIndex >= priorityCount.Length)
					continue;
				// The selection score is the sum of the Enemy, Friend, Neutral and Suicide
				// counters.
				int keySum = statsValues[(int)KillDeathType.Enemy] + statsValues[(int)KillDeathType.Friend] + statsValues[(int)KillDeathType.Neutral] + statsValues[(int)KillDeathType.Suicide];
				
				// A strictly higher score replaces the current pick. An equal nonzero score
				// replaces it when the previous pick has at least as many deaths, so A (score 3, 2
				// deaths) loses to a later B (score 3, 1 death). A score of 0 is never chosen, so
				// a coalition where every score is 0 keeps -1.
				if (priorityCount[coalitionIndex] <= keySum)
				{					
					if (priorityCount[coalitionIndex] < keySum)
					{					
						priorityCount[coalitionIndex] = keySum;
						priorityIndex[coalitionIndex] = i;
					}
					else if (priorityCount[coalitionIndex] != 0)
					{
						int indexPrev = priorityIndex[coalitionIndex];
						if (stats[indexPrev].Deaths >= stats[i].Deaths)
							priorityIndex[coalitionIndex] = i;
					}
				}
			}
			
			for (int i = 0; i < allPlayers.Length; i++)
			{
				var priorityCountry = allPlayers[i].GetPriorityCountry(matchCountries);
				var priorityCoalition = Utility.GetCountryCoalition(matchCountries, priorityCountry);
				// Mixed-coalition players get no row.
				if (priorityCoalition == Coalition.Mixed)
					continue;
				
				Console.ForegroundColor = ConsoleColor.White;

				// Only the player chosen in the first pass gets the brighter background.
				bool highlight = (i == priorityIndex[(int)priorityCoalition]);
				Console.BackgroundColor = CoalitionColor(priorityCoalition, highlight);

				// Name and country are right-aligned in 24 and 16 characters; the one-character
				// "*" or space marks a country change while keeping the columns aligned.
				Console.Write("{0,24}{1,16}{2}", allPlayers[i].Name, priorityCountry, allPlayers[i].ChangedCountry ? "*" : " ");

				var counters = stats[i].GetKillDeathCounters();
				for (int j = 0; j < playerKillFields.Length; j++)
				{
					int v = counters[(int)playerKillFields[j].deathType];
					// Zero counters are dimmed to dark gray so the nonzero ones stand out.
					if (v > 0)
						Console.ForegroundColor = ConsoleColor.White;
					else
						Console.ForegroundColor = ConsoleColor.DarkGray;

					Console.Write(playerKillFields[j].format, v);
				}

				Console.ForegroundColor = ConsoleColor.White;
				// This separator sits under the "|" in the header between the counter group and
				// the unit-kill group.
				Console.Write("|");

				for (int j = 0; j < playerUnitFields.Length; j++)
				{
					// Each KilledUnitsCount element carries a Count for one unit type.
					int v = stats[i].KilledUnitsCount[(int)playerUnitFields[j].unitType].Count;
					if (v > 0)
						Console.ForegroundColor = ConsoleColor.White;
					else
						Console.ForegroundColor = ConsoleColor.DarkGray;

					Console.Write(playerUnitFields[j].format, v);
				}

				Console.ForegroundColor = ConsoleColor.White;
				Console.BackgroundColor = ConsoleColor.Black;
				Console.WriteLine();
			}

			PrintPlayersHeader();
		}

		/// <summary>
		/// Single-player report. It prints a header line, then a diary built from the current
		/// session's events, then remarks and a list of confirmed kills. logId is used only in the
		/// header.
		/// </summary>
		public static void DumpPlayer(MissionLog missionLog, string logId)
		{
			var matchCountries = missionLog.MissionCountries;
			if (matchCountries == null)
				return;

			// When there is no single player or no current session, nothing at all is printed.
			var player = missionLog.GetSinglePlayer();
			if (player == null)
				return;

			var session = player.GetCurrentGameSession();
			if (session == null)
				return;

			Console.BackgroundColor = ConsoleColor.DarkYellow;
			Console.ForegroundColor = ConsoleColor.White;

			Console.Write("Pilot File {0}:\n\tName: {1}\tMission: {2}\tDate: {3}\n\tAircraft:{4}\tFlight Status: ", logId, player.Name, missionLog.MissionType, missionLog.MissionTime, session.Vehicle);

			// Finish states not listed keep the white foreground.
			switch (session.FinishState)
			{
				case SessionFinishState.Killed:
				case SessionFinishState.KilledInAction:
				Console.ForegroundColor = ConsoleColor.Red;
				break;

				case SessionFinishState.Suicide:
				case SessionFinishState.AircraftLeak:
				Console.ForegroundColor = ConsoleColor.Yellow;
				break;

				case SessionFinishState.OK:
				Console.ForegroundColor = ConsoleColor.Green;
				break;
			}

			Console.WriteLine("{0}", session.FinishState);

			Console.ForegroundColor = ConsoleColor.White;
			Console.BackgroundColor = ConsoleColor.Black;

			Console.WriteLine("\n\nFlight Diary:");

			// State carried through the event loop: the latest ammunition snapshot, the running
			// total of damage received, and the last known attacker.
			AmmunitionStatsEvent ammo = null;
			float playerDamage = 0;
			MissionObject damageSource = null;

			TimeSpan prevTime = new TimeSpan();
			int eventsFromPrevPrint = 5;

			foreach (var e in session.AllEvents)
			{
				// This first switch filters the events. Bookkeeping and ignored events use
				// continue, so they neither print nor count toward the timestamp rule.
				// TargetDamage passes only above 0.5 damage, and every other event goes on to
				// printing.
				switch (e.Event)
				{
					case MissionEventType.AmmunitionStat:
						ammo = e as AmmunitionStatsEvent;
						continue;
					
					case MissionEventType.TargetDamage:
						var damageEvent = e as DamageEvent;
						// A damage of exactly 0.5 is dropped, as is NaN, because the test is
						// negated.
						if (!(damageEvent.Damage > 0.5))
							continue;
						break;

					case MissionEventType.GotDamage:
						var gotDamage = e as GotDamageEvent;
						// Damage adds up across the whole session, so two hits of 0.4 reach 0.8
						// and pass the 0.7 test at ejection.
						playerDamage += gotDamage.Damage;
						// If this event's attacker cannot be resolved, the previously known
						// attacker is kept.
						damageSource = gotDamage.GetAttackerObject() ?? damageSource;
						continue;	

					case MissionEventType.GotHit:
						var gotHitEvent = e as GotHitEvent;
						damageSource = gotHitEvent.GetAttackerObject() ?? damageSource;
						continue;				

					case MissionEventType.ChangedCountry:
					case MissionEventType.DifficultyChange:
					case MissionEventType.CampaignFinish:
					case MissionEventType.MissionFinish:
					case MissionEventType.TakeOff:
						continue;
				}

				{
					// Duration() makes the gap positive whatever the event order. TotalMinutes counts
					// the whole gap, so 1h05m yields 65.
					var printTimeDuration = (prevTime - e.Timestamp).Duration();
					int minutesFromPrevPrint = (int)printTimeDuration.TotalMinutes;
					// This counter starts at 5, so the first shown event always prints a
					// timestamp. After that a new timestamp appears every fifth event, after a gap
					// of more than 10 minutes, or before landmark events.
					eventsFromPrevPrint++;
					if (minutesFromPrevPrint > 10 || eventsFromPrevPrint >= 5 || e.Event == MissionEventType.LeaveAirplane || e.Event == MissionEventType.KilledInAction || e.Event == MissionEventType.TargetKilled)
					{
						eventsFromPrevPrint = 0;

						Console.ForegroundColor = ConsoleColor.White;
						// Printed time is mission start plus the event offset; prevTime keeps only
						// the offset for the gap test.
						Console.Write("\n{0}", missionLog.MissionTime + e.Timestamp);
						Console.ForegroundColor = ConsoleColor.Gray;
						Console.WriteLine();

						prevTime = e.Timestamp;
					}
				}

				// Events that reach here but match no case print nothing, yet they still advance
				// the five-event timestamp counter.
				switch (e.Event)
				{
					case MissionEventType.MissionStarted:
					Console.WriteLine("\tBegan mission. Take Off as scheduled.");
					// The ammunition line appears only if an AmmunitionStat event came before this
					// event in the session.
					if (ammo != null)
					{
						Console.WriteLine("\tAmmo supply: {0} bombs, {1} rockets, {2} shells, {3} bullets", ammo.Bombs, ammo.Rockets, ammo.Shells, ammo.Bullets);
						Console.WriteLine("\tFuel: {0}", ammo.Fuel);
					}
					break;
		
					case MissionEventType.LandingAircraft:
					var landingEvent = e as LandingEvent;
					Console.WriteLine("\tSuccessfully landed at airbase in {0}.", Utility.GetMapSquareFromPosition(landingEvent.Position));
					break;

					case MissionEventType.TargetDamage:
					var targetDamageEvent = e as DamageEvent;
					var targetObj = targetDamageEvent.GetTargetObject();
					
					if (targetDamageEvent.Damage > 0.5)
					{
						if (targetObj.MissionObjectType == MissionObjectType.Pilot)
						{
							// A pilot target is described by its parent aircraft, which is looked
							// up even if inactive; if it is not found, the text reads
							// "unidentified aircraft.".
							var aircraft = missionLog.GetObjectEvenIfInactive(targetObj.ParentId);
							Console.WriteLine("\tHeavily wounded {0} pilot of {1}", Utility.GetRelationship(matchCountries, player.Country, targetObj.Country), aircraft != null ? aircraft.Type : "unidentified aircraft.");
						}
						else
						{
							Console.WriteLine("\tHeavily damaged {0} {1}", Utility.GetRelationship(matchCountries, player.Country, targetObj.Country), targetObj.Type);
						}
					}
					break;
					case MissionEventType.TargetKilled:
					var killEvent = e as KillEvent;
					var target = killEvent.GetTargetObject();
					
					// For kills, the relationship is taken relative to the session's country.
					var relationship = Utility.GetRelationship(matchCountries, session.Country, target.Country);

					if (target.MissionObjectType == MissionObjectType.Pilot)
					{
						var aircraft = missionLog.GetObjectEvenIfInactive(target.ParentId);
						// If the parent aircraft is not found, only the map-square text from the
						// shared WriteLine below is printed for this kill.
						if (aircraft != null)
							Console.Write("\tBrought down to earth {0} pilot of {1}", relationship, aircraft.Type);
					}
					else if (target.UnitType == UnitType.Static)
					{
						Console.Write("\tDestroyed {0} object {1}", relationship, target.Name);
					}
					else
					{
						Console.Write("\tDestroyed {0} {1} {2}", relationship, target.UnitType, target.Type);
					}
					// This completes the kill line for all three target kinds, giving the map
					// square and the X and Z values of the target position.
					Console.WriteLine(" at map square {0} ({1}; {2})", Utility.GetMapSquareFromPosition(target.Position), target.Position.X, target.Position.Z);
					break;
					case MissionEventType.EjectAircraft:					
					var ejectEvent = e as EjectEvent;
					// Uses the accumulated damage; damageSource may still be null, in which case
					// string formatting prints an empty name.
					if(playerDamage > 0.7)
						Console.WriteLine("\tGot heavy damage and under fire from {0}", damageSource);
					Console.WriteLine("\tDecided to leave aircraft at map square {0}", Utility.GetMapSquareFromPosition(ejectEvent.Position));
					break;

					case MissionEventType.KilledInAction:
					var kiaEvent = e as BotDeathEvent;
					var kia = kiaEvent.GetTargetObject();
					var botType = kiaEvent.GetBotType();
					// A bot of type Vehicles prints the red KILLED IN ACTION lines; any other bot
					// type is reported as a lost crew member with its name.
					if (botType == UnitType.Vehicles)
					{
						Console.ForegroundColor = ConsoleColor.Red;
						Console.WriteLine("\tKILLED IN ACTION.");
						Console.ForegroundColor = ConsoleColor.Gray;
						Console.WriteLine("\tReported death place: {0}, {1}, map square: {2}", kiaEvent.Position.X, kiaEvent.Position.Z, Utility.GetMapSquareFromPosition(kiaEvent.Position));
					}
					else
					{
						Console.WriteLine("\tLost one crew member ({0}) at: {1}, {2}, map square: {3}", kia.Name, kiaEvent.Position.X, kiaEvent.Position.Z, Utility.GetMapSquareFromPosition(kiaEvent.Position));
					}
					break;

					case MissionEventType.LeaveAirplane:
					var leaveEvent = e as DeathEvent;
					var attacker = leaveEvent.GetAttackerObject();

					Console.ForegroundColor = ConsoleColor.Red;
					// With no resolvable attacker, the loss is reported as a crash.
					if (attacker == null)
						Console.WriteLine("\tAircraft crashed down.");
					else
						Console.WriteLine("\tAircraft was destroyed by fire of {0}.", attacker.Name);
					Console.ForegroundColor = ConsoleColor.Gray;
					Console.WriteLine("\tReported take down place: ({0}; {1}), map square: {2}", leaveEvent.Position.X, leaveEvent.Position.Z, Utility.GetMapSquareFromPosition(leaveEvent.Position));
					break;

					case MissionEventType.Suicide:
					var suicideEvent = e as SuicideEvent;
					
					Console.ForegroundColor = ConsoleColor.Red;
					Console.WriteLine("\tCommited suicide.");
					Console.ForegroundColor = ConsoleColor.Gray;
					Console.WriteLine("\tReported death place: {0}, {1}, map square: {2}", suicideEvent.Position.X, suicideEvent.Position.Z, Utility.GetMapSquareFromPosition(suicideEvent.Position));
					break;

					case MissionEventType.ObjectiveCompleted:
					var obj = e as MissionObjectiveEvent;
					// Only objectives for the player's own coalition are shown, in green for
					// completed and red for failed.
					if (obj.Coalition == Utility.GetCountryCoalition(matchCountries, player.Country))
					{
						if (obj.Completed)
						{
							Console.ForegroundColor = ConsoleColor.Green;
							Console.Write("\tSuccessfully completed");
						}
						else
						{
							Console.ForegroundColor = ConsoleColor.Red;
							Console.Write("\tFailed to complete");
						}
						Console.ForegroundColor = ConsoleColor.Gray;
						Console.WriteLine(" {0} objective, briefing order N{1}", obj.ObjectiveType, obj.MissionObjectiveId);
					}
					break;

					case MissionEventType.LeaveCockpit:
					// The extra landing line is printed only when the session finished OK.
					if (session.FinishState == SessionFinishState.OK)
						Console.WriteLine("\nAfter landing and securing aircraft safety");
					Console.WriteLine("\nArrived to commander for reporting mission results.");
					break;
				}
			}

			Console.WriteLine("\n----------------------------------------------------------");
			Console.WriteLine("Remarks by chief officer:");
			Console.ForegroundColor = ConsoleColor.White;
			// Arrival remarks appear only for OK, AircraftLeak or Null finish states. A pilot
			// damage of 0.6 reads "heavily wounded", and a vehicle damage of 0.5 reads "needs
			// maintenance".
			if (session.FinishState == SessionFinishState.OK || session.FinishState == SessionFinishState.AircraftLeak || session.FinishState == SessionFinishState.Null)
			{
				Console.Write("\tArrived to base ");
				if (session.PilotDamage > 0.8f)
					Console.WriteLine("almost dead.");
				else if (session.PilotDamage > 0.5)
					Console.WriteLine("heavily wounded.");
				else
					Console.WriteLine("without significant injures.");

				Console.Write("\tAircraft state: ");
				if (session.VehicleDamage > 0.8f)
					Console.WriteLine("unrecoverable.");
				else if (session.VehicleDamage > 0.3)
					Console.WriteLine("needs maintenance.");
				else
					Console.WriteLine("ready for next mission.");
			}

			Console.WriteLine("\tConfirmed destroyed objects:");
			{
				// Stats are recomputed for the single player against the mission countries.
				var playerStats = player.GetStats(missionLog.MissionCountries);

				int total = 0;

				foreach (var u in playerStats.KilledUnitsCount)
				{
					if (u.Count == 0)
						continue;

					// Null and Static unit types are left out of both the listing and the total.
					switch (u.UnitType)
					{
						case UnitType.Null: continue;
						case UnitType.Static: continue;
					}
					
					total += u.Count;
					Console.WriteLine("\t\t{0} : {1}", u.UnitType, u.Count);
				}

				// A total of 0 or more than 20 prints a verdict and returns, so the count line
				// appears only for 1 to 20. For example, 21 prints the recommendation, while 20
				// prints "20 targets at all.".
				if (total == 0)
				{
					Console.ForegroundColor = ConsoleColor.Yellow;
					Console.WriteLine("\tNo any objects reported by intelligence, civils and observers.");
					Console.ForegroundColor = ConsoleColor.White;
					return;
				}
				else if (total > 20)
				{
					Console.ForegroundColor = ConsoleColor.Green;
					Console.WriteLine("\tRecommended for moving in rank.");
					Console.ForegroundColor = ConsoleColor.White;
					return;
				}
				Console.WriteLine("\t{0} targets at all.", total);
			}
		}
		
		/// <summary>
		/// Entry point: parse the log named by the first argument, export JSON, then print the
		/// report for the mission type.
		/// </summary>
		public static void Main(string[] args)
		{
			// These static Deathnote settings are assigned first, before any log is parsed or
			// analysed.
			Deathnote.GroundFilterMaxSeconds = 30;
			Deathnote.MinValidDamage = 0.35f;
			
			var file = args.Length > 0 ? args[0] : null;
			// With no argument the program exits silently.
			if (file == null)
				return;

			var logFile = LogFile.Parse(file, true);
			// A log without entries exits before GameObjects.json is read.
			if (!logFile.HaveLogEntries())
				return;

			var gameData = LoadGameData();
			var missionLog = new MissionLog(logFile, gameData);
			
			// Output names come from LogId in the working directory: a LogId of abc gives abc.json
			// for the export data and abc-log.json for the parsed log itself.
			var jsonFile = string.Format("{0}.json", logFile.LogId);
			var exportMatchFile = string.Format("{0}-log.json", logFile.LogId);
			var exportOptions = new ExportOptions();
			exportOptions.ExportAllPlayers = true;
			exportOptions.ExportInteresting = true;
			// The export covers all players and the interesting data, as set on the options above.
			var exportMatchData = missionLog.GetExportData(exportOptions);
			SerializeToJson(exportMatchData, jsonFile);

			SerializeToJson(logFile, exportMatchFile);

			// Single-player mission types get the pilot diary; all others get the country table
			// followed by the player table.
			if (Utility.IsSingleMissionType(missionLog.MissionType))
			{
				DumpPlayer(missionLog, logFile.LogId);
			}
			else
			{
				DumpCountries(missionLog);
				DumpPlayers(missionLog);
			}
		}
	}

	struct BriefStat
	{
		public MissionStats MissionStats;
		public List<DeathSourceClassifier> DeadStats;
		public List<PlayerStatsInfo> PlayerStats;
	}
}
