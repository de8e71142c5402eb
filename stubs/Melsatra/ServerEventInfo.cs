// Stand-in for Melsatra.EventService's ServerEventInfo: the event that the game's server reports as active.
namespace Melsatra.EventService
{
	public class ServerEventInfo
	{
		public int EventId;
	}
}
