/*
 * String constants for the language codes, one per supported language, usable as switch-case
 * labels.
 */
namespace QUARENEX.Business
{
	public class Language
	{
		public const string EN = "EN";
		public const string zhTW = "zhTW";
		public const string zhCN = "zhCN";
		public const string JP = "JP";
		public const string KR = "KR";
		public const string FR = "FR";
		public const string RU = "RU";
	}
}
