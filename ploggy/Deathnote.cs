using System;
using System.Collections.Generic;

namespace ploggy
{
	public interface DeathSourceClassifier
	{
		MissionObject GetKillerObject();
		MissionObject GetTargetObject();
	}

	/// <summary>
	/// One destroyed object and the killer it is credited to.
	/// </summary>
	public class Deathnote : DeathSourceClassifier
	{
		public static int GroundFilterMaxSeconds;
		public static float MinValidDamage;

		public MissionObject Target { get; private set; }
		public MissionObject Killer { get; private set; }
		public TimeSpan Timestamp { get; private set; }

		/// <summary>
		/// Without an attacker (a crash, a fall) the kill goes to the identified attacker with the
		/// greatest total damage to the target, if that total is at least MinValidDamage and the
		/// last identified damage came no more than GroundFilterMaxSeconds before; else to nobody.
		/// </summary>
		public Deathnote(MissionObject target, MissionObject attacker, TimeSpan timestamp, List<DamageEvent> damages)
		{
			Target = target;
			Killer = attacker;
			Timestamp = timestamp;
			if (attacker != null || damages == null)
				return;

			var totals = new Dictionary<MissionObject, float>();
			var lastDamage = TimeSpan.Zero;
			foreach (var d in damages)
			{
				if (d.Attacker == null)
					continue;
				totals[d.Attacker] = totals.GetValueOrDefault(d.Attacker) + d.Damage;
				lastDamage = d.Timestamp;
			}
			if ((timestamp - lastDamage).TotalSeconds > GroundFilterMaxSeconds)
				return;

			float most = MinValidDamage;
			foreach (var total in totals)
			{
				if (total.Value >= most)
				{
					most = total.Value;
					Killer = total.Key;
				}
			}
		}

		public MissionObject GetKillerObject()
		{
			return Killer;
		}

		public MissionObject GetTargetObject()
		{
			return Target;
		}
	}
}
