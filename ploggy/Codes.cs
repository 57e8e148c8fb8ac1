namespace ploggy
{
	public enum Country
	{
		Null = 0,
		Neutral = 50,
		USSR = 101,
		OtherAllies = 102,
		Germany = 201,
		OtherAxis = 202,
	}

	public enum Coalition
	{
		Null = 0,
		Allies = 1,
		Axis = 2,
		Mixed = 3,
	}

	public enum MissionType
	{
		Single = 0,
		Cooperative = 1,
		Dogfight = 2,
		Campaign = 3,
		CaptureTheFlag = 4,
	}

	public enum ObjectiveType
	{
		Primary = 0,
		Secondary = 1,
	}

	/// <summary>
	/// The order is the column order of the kill tables; Null is a type GameObjects.json does not name.
	/// </summary>
	public enum UnitType
	{
		Null, Air, Fighters, Bombers, AAA, Boats, Artillery, Tanks, Vehicles, Trains, Bot, Static,
	}

	public enum Relationship
	{
		Neutral, Friendly, Enemy,
	}

	public enum MissionObjectType
	{
		Null, Vehicle, Pilot,
	}

	public enum SessionFinishState
	{
		Null, OK, Killed, KilledInAction, Suicide, AircraftLeak,
	}

	public enum MissionEventType
	{
		MissionStarted, AmmunitionStat, ChangedCountry, DifficultyChange, CampaignFinish, MissionFinish,
		TakeOff, LandingAircraft, LeaveCockpit, LeaveAirplane, EjectAircraft, KilledInAction, Suicide,
		GotHit, GotDamage, TargetDamage, TargetKilled, ObjectiveCompleted,
	}

	/// <summary>
	/// The counters of a player's table row, in the order of its columns:
	/// K G V O, FL CR LD EJ LM, DE VL.
	/// </summary>
	public enum KillDeathType
	{
		Enemy, Friend, Neutral, Suicide, AirBalloon, Airborne, Surfaced, United, Accident, Locked, NonCombat,
	}
}
