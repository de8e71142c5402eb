// Stand-in for UnityEngine.Purchasing (the billing store): every purchase answers unpaid unless a test sets AnswerPaid.
using System;

namespace UnityEngine.Purchasing
{
	public static class StandInStore
	{
		/// <summary>
		/// Whether purchases answer paid. False unless a test's own code sets it.
		/// </summary>
		public static bool AnswerPaid = false;

		public static void InitiatePurchase(string productId, Action<bool> onPaid)
		{
			onPaid(AnswerPaid);
		}

		/// <summary>
		/// Answers that the restore ran; the stand-in holds no earlier purchases to hand back.
		/// </summary>
		public static void RestoreTransactions(Action<bool> onRestored)
		{
			onRestored(true);
		}

		/// <summary>
		/// The stand-in has no localized prices.
		/// </summary>
		public static string GetLocalizedPriceString(string productId)
		{
			return string.Empty;
		}
	}
}
