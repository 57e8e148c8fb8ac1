using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ploggy
{
	/// <summary>
	/// One line of the log: T:ticks AType:n KEY:value ... A position, POS(x,y,z) or a bare
	/// (x,y,z), is kept under "POS".
	/// </summary>
	public class LogEntry
	{
		static Regex lineRegex = new Regex(@"^T:(\d+) AType:(\d+)(.*)$");
		static Regex valueRegex = new Regex(@"(?:POS)?\((?<pos>[^)]*)\)|(?<key>\w+):(?<value>.*?)(?= (?:POS)?\(| \w+:|$)");

		public TimeSpan Timestamp;
		public int AType;
		public Dictionary<string, string> Values = new Dictionary<string, string>();

		internal static LogEntry Parse(string line)
		{
			var match = lineRegex.Match(line.Trim());
			if (!match.Success)
				return null;

			var entry = new LogEntry();
			// A tick is 20 ms from the mission start.
			entry.Timestamp = TimeSpan.FromMilliseconds(long.Parse(match.Groups[1].Value) * 20);
			entry.AType = int.Parse(match.Groups[2].Value);
			foreach (Match m in valueRegex.Matches(match.Groups[3].Value))
			{
				if (m.Groups["pos"].Success)
					entry.Values["POS"] = m.Groups["pos"].Value;
				else
					entry.Values[m.Groups["key"].Value] = m.Groups["value"].Value;
			}
			return entry;
		}

		/// <summary>
		/// A missing key, or a number that does not parse (the game writes 1.#QO), reads as 0.
		/// </summary>
		public int GetInt(string key)
		{
			return ParseInt(Values.GetValueOrDefault(key));
		}

		public float GetFloat(string key)
		{
			return ParseFloat(Values.GetValueOrDefault(key));
		}

		public Position3d GetPosition()
		{
			var parts = (Values.GetValueOrDefault("POS") + ",,").Split(',');
			return new Position3d(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]));
		}

		internal static int ParseInt(string text)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		static float ParseFloat(string text)
		{
			float value;
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}

	public class LogFile
	{
		// <prefix>(<id>)[<n>]<suffix>, e.g. missionReport(2026-12-01_20-15-00)[0].txt
		static Regex partRegex = new Regex(@"^(.*\()(.*)(\)\[)(\d+)(\].*)$");

		public string LogId;
		public List<LogEntry> Entries = new List<LogEntry>();

		/// <summary>
		/// With follow and a name in parts, reads part n, n+1, ... while the file exists. A missing
		/// file gives no entries.
		/// </summary>
		public static LogFile Parse(string path, bool follow)
		{
			var logFile = new LogFile();
			var directory = Path.GetDirectoryName(path);
			var match = partRegex.Match(Path.GetFileName(path));
			if (follow && match.Success)
			{
				logFile.LogId = match.Groups[2].Value;
				for (int n = int.Parse(match.Groups[4].Value); ; n++)
				{
					var part = Path.Combine(directory, match.Groups[1].Value + logFile.LogId + match.Groups[3].Value + n + match.Groups[5].Value);
					if (!File.Exists(part))
						break;
					logFile.Read(part);
				}
			}
			else
			{
				logFile.LogId = Path.GetFileNameWithoutExtension(path);
				if (File.Exists(path))
					logFile.Read(path);
			}
			return logFile;
		}

		void Read(string path)
		{
			foreach (var line in File.ReadLines(path))
			{
				var entry = LogEntry.Parse(line);
				if (entry != null)
					Entries.Add(entry);
			}
		}

		public bool HaveLogEntries()
		{
			return Entries.Count > 0;
		}
	}
}
