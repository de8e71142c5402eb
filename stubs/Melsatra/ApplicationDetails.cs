// Stand-in for Melsatra's ApplicationDetails: the settings of the running application.
namespace Melsatra
{
	public class ApplicationDetails
	{
		public static ApplicationDetails CurrentDetails { get; set; }

		public string ApplicationVersion;
	}
}
