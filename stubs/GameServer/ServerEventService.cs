// Stand-in for the game's event server: serves the event that QUARENEX_SERVER_EVENT names ("<eventId>" or "<eventId>:<durationSeconds>"; no event when unset).
using System;
using System.Collections.Generic;
using Melsatra.EventService;
using UnityEngine;

namespace QUARENEX.Services
{
	public class ServerEventService
	{
		public const string EventSetting = "QUARENEX_SERVER_EVENT";
		/// <summary>
		/// Length of an event whose setting gives no duration: seven days.
		/// </summary>
		public const int DefaultEventDuration = 7 * 24 * 60 * 60;

		ServerEventInfo _eventInfo;
		DateTime _eventEndTime;
		readonly DateTime _startTime = DateTime.UtcNow;
		readonly float _startRealtime = Time.realtimeSinceStartup;

		/// <summary>
		/// Reads the setting once; the event's duration counts from here.
		/// </summary>
		public ServerEventService()
		{
			var setting = Environment.GetEnvironmentVariable(EventSetting);
			if (string.IsNullOrEmpty(setting))
				return;

			var parts = setting.Split(':');
			_eventInfo = new ServerEventInfo { EventId = int.Parse(parts[0]) };
			var duration = parts.Length > 1 ? int.Parse(parts[1]) : DefaultEventDuration;
			_eventEndTime = GetCurrentServerTime().AddSeconds(duration);
		}

		/// <summary>
		/// Hands the active events to the callback: the configured event while it runs, otherwise
		/// an empty list.
		/// </summary>
		public void GetActiveEventInfo(Action<List<ServerEventInfo>> callback, bool forceUpdate)
		{
			var eventList = new List<ServerEventInfo>();
			if (GetEventRemainTime() > 0)
				eventList.Add(_eventInfo);
			callback(eventList);
		}

		/// <summary>
		/// The clock when this service started, moved on by the engine's frames.
		/// </summary>
		public DateTime GetCurrentServerTime()
		{
			return _startTime.AddSeconds(Time.realtimeSinceStartup - _startRealtime);
		}

		/// <summary>
		/// Whole seconds until the event ends; 0 when there is no event or it is over.
		/// </summary>
		public int GetEventRemainTime()
		{
			if (_eventInfo == null)
				return 0;
			return Math.Max(0, (int)Math.Ceiling((_eventEndTime - GetCurrentServerTime()).TotalSeconds));
		}
	}
}
