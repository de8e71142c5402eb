using System;
using Melsatra;

namespace QUARENEX
{
	/// <summary>
	/// The game's settings. Cheats and first-open stats are switched by the environment variables
	/// QUARENEX_ENABLE_CHEAT and QUARENEX_ENABLE_FIRST_OPEN_STATS ("true" or "1").
	/// </summary>
	public class ProjectApplicationDetails : ApplicationDetails
	{
		public bool EnableCheat;
		public bool EnableFirstOpenStats;
		public string DefaultAdZoneKey = "video";

		public static new ProjectApplicationDetails CurrentDetails
		{
			get { return (ProjectApplicationDetails)ApplicationDetails.CurrentDetails; }
		}

		public static ProjectApplicationDetails FromEnvironment()
		{
			return new ProjectApplicationDetails
			{
				ApplicationVersion = "1.0.0",
				EnableCheat = IsSet("QUARENEX_ENABLE_CHEAT"),
				EnableFirstOpenStats = IsSet("QUARENEX_ENABLE_FIRST_OPEN_STATS")
			};
		}

		static bool IsSet(string name)
		{
			var value = Environment.GetEnvironmentVariable(name);
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}
	}
}
