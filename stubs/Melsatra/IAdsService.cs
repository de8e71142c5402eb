// Stand-in for Melsatra's ad service interface (implemented by StandInAdsService in stubs/Ads).
using System;

namespace Melsatra.AdsService
{
	public interface IAdsService
	{
		bool HasAds(string zoneKey);
		void PlayAd(string zoneKey, Action<bool> callback);
	}
}
