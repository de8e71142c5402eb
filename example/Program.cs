using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace QUARENEX.Example
{
	/// <summary>
	/// Starts the game and reads commands from standard input, one a line:
	///   tap View[#n] Method [args...]   call a view's public handler, as its button would
	///   service Method [args...]        call a public UserService method, as the parts of the
	///                                   screen that this code does not hold (kitchen, tutorial
	///                                   dialogs) would
	///   wait seconds                    run that many seconds of frames
	///   show View[#n]                   print the texts the view displays
	///   status                          print coins, gems and diner level
	/// At the end of input the game quits.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			var host = new GameHost();
			host.Start();
			PrintStatus(host);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
					continue;

				Console.WriteLine("> " + line.Trim());
				try
				{
					switch (words[0])
					{
						case "tap":
							host.Tap(words[1], words[2], words.Skip(3).ToArray());
							break;
						case "service":
							var result = host.CallService(words[1], words.Skip(2).ToArray());
							if (result != null)
								Console.WriteLine("  " + result);
							break;
						case "wait":
							host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
							break;
						case "show":
							foreach (var text in host.Show(words[1]))
							{
								Console.WriteLine("  " + text);
							}
							break;
						case "status":
							PrintStatus(host);
							break;
						default:
							Console.WriteLine("unknown command: " + words[0]);
							break;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + (e.InnerException ?? e).Message);
				}
			}
			EngineLoop.Quit();
		}

		static void PrintStatus(GameHost host)
		{
			var userData = host.UserService.UserData;
			Console.WriteLine("Coins: " + userData.UserCoin + "  Gems: " + userData.UserGem + "  Diner level: " + userData.DinerLevel);
		}
	}
}
