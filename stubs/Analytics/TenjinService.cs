// Stand-in for the Tenjin analytics service: writes each tracked event to stderr and keeps nothing.
using System;

namespace QUARENEX.Services
{
	public class TenjinService
	{
		public void TrackEvent(string eventName)
		{
			Console.Error.WriteLine("Track event: " + eventName);
		}

		public void TrackEvent(string eventName, string value)
		{
			Console.Error.WriteLine("Track event: " + eventName + " = " + value);
		}
	}
}
