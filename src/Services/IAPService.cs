using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using QUARENEX.Business;
using Melsatra;

namespace QUARENEX.Services
{
	/// <summary>
	/// In-app purchases over the store. A purchase the store confirms as paid grants the product
	/// through UserService; an unpaid answer grants nothing. Attempt, success and failure are
	/// tracked with the pack purchase keys, filled with the store product id.
	/// </summary>
	public class IAPService
	{
		UserService _UserService;

		protected UserService UserService
		{
			get
			{
				if (_UserService == null)
				{
					_UserService = SC.Resolve<UserService>();
				}
				return _UserService;
			}
		}

		public void Purchase(string sku)
		{
			var storeProduct = UserService.GetStoreProductBySku(sku);
			var storeProductId = storeProduct.StoreProductId.ToString();
			UserService.TrackStats(StatsType.StarterPackPurchaseAttempt, string.Empty, storeProductId);

			StandInStore.InitiatePurchase(sku, paid =>
			{
				Debug.Log("purchase " + sku + " paid: " + paid);
				if (paid)
				{
					GrantStoreProduct(storeProduct);
					UserService.TrackStats(StatsType.StarterPackPurchaseSuccess, string.Empty, storeProductId);
				}
				else
				{
					UserService.TrackStats(StatsType.StarterPackPurchaseFail, string.Empty, storeProductId);
				}
			});
		}

		/// <summary>
		/// A starter pack's product goes through PurchaseUserStarterPack, which grants it only once
		/// and ends the offer. Any other product counts the purchase and earns its reward group;
		/// items the player already owns are added to the refund list. The grant is committed at
		/// once.
		/// </summary>
		void GrantStoreProduct(StoreProduct storeProduct)
		{
			if (UserService.StarterPackConfigDict.Values.Any(x => x.StoreProductId == storeProduct.StoreProductId))
			{
				UserService.PurchaseUserStarterPack(storeProduct);
			}
			else
			{
				UserService.UpdatePurchaseCount(storeProduct.StoreProductId);
				UserService.EarnRewardGroup(storeProduct.RewardGroup, true);
			}
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();
		}

		/// <summary>
		/// Reports whether the store's restore ran. Earlier purchases would come back through the
		/// store; the stand-in store holds none.
		/// </summary>
		public void Restore(Action<bool> callback)
		{
			StandInStore.RestoreTransactions(callback);
		}

		/// <summary>
		/// The store's localized price, or an empty string while the store has none.
		/// </summary>
		public string GetProductLocalizedString(string sku)
		{
			return StandInStore.GetLocalizedPriceString(sku);
		}
	}
}
