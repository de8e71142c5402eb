// Stand-in for the game's mail server: serves the mail that QUARENEX_SERVER_MAIL names (a comma list of mail ids; no mail when unset).
using System;
using System.Collections.Generic;

namespace QUARENEX.Services
{
	public class ServerMailInfo
	{
		public string MailId;
	}

	public class ServerMailService
	{
		public const string MailSetting = "QUARENEX_SERVER_MAIL";

		/// <summary>
		/// Hands the player's mail to the callback, read from the setting on every call.
		/// </summary>
		public void GetMailList(Action<List<ServerMailInfo>> callback, bool forceUpdate)
		{
			var mailList = new List<ServerMailInfo>();
			var setting = Environment.GetEnvironmentVariable(MailSetting);
			if (!string.IsNullOrEmpty(setting))
			{
				foreach (var mailId in setting.Split(','))
				{
					mailList.Add(new ServerMailInfo { MailId = mailId.Trim() });
				}
			}
			callback(mailList);
		}
	}
}
