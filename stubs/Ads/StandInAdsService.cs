// Stand-in for the ad services (Melsatra.AdsService, Pixio.AdsService): answers whether an ad is ready and reports it played.
using System;

namespace QUARENEX.Services
{
	public class StandInAdsService : Melsatra.AdsService.IAdsService, Pixio.AdsService.IAdsService
	{
		/// <summary>
		/// Whether an ad is ready in every zone. A ready ad plays through; otherwise PlayAd
		/// reports it not played.
		/// </summary>
		public bool AdReady = true;

		public bool HasAds(string zoneKey)
		{
			return AdReady;
		}

		public void PlayAd(string zoneKey, Action<bool> callback)
		{
			if (AdReady)
				Console.WriteLine("Ad played: " + zoneKey);
			callback(AdReady);
		}
	}
}
