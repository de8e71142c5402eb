/*
 * Holds the player's saved state as one SQLite row, with the linked level, NPC and reward objects
 * kept beside it in memory only. Three properties compare before they store and raise
 * PropertyChanged only on a real change, so writing the same value again does not wake their
 * watchers. Every other property is a plain stored value.
 */
using System;
using System.ComponentModel;
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's saved state: currencies, levels, timers and flags. ShopBuyRefreshRemainTime,
	/// HasUserRefund and HasServerMail raise PropertyChanged, since the shop and option panels
	/// watch them.
	/// </summary>
	public class UserData : INotifyPropertyChanged
	{
		/// <summary>
		/// Watchers such as PropertyWeakSubscription match on the name passed with this event, so
		/// each setter must pass its own property's nameof.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		int _shopBuyRefreshRemainTime;
		bool _hasUserRefund;
		bool _hasServerMail;

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Name { get; set; }
		public string Gender { get; set; }
		public int UserCoin { get; set; }
		public int UserGem { get; set; }
		public int UserCash { get; set; }
		public int UserMagicPowder { get; set; }
		public int UserEventPoint { get; set; }
		public int DinerLevel { get; set; }
		public int InventoryLevel { get; set; }

		public int ShopBuyRefreshRemainTime
		{
			get { return _shopBuyRefreshRemainTime; }
			set
			{
				// Returning early on an equal value means watchers hear only real changes.
				if (_shopBuyRefreshRemainTime == value)
					return;
				_shopBuyRefreshRemainTime = value;
				OnPropertyChanged(nameof(ShopBuyRefreshRemainTime));
			}
		}

		public bool ShowShopRefreshed { get; set; }
		public int NextShinyRemainCount { get; set; }
		public int NpcAppearRemainTime { get; set; }
		public int CurrentNpcId { get; set; }
		public bool ChefChallengeBubbleShown { get; set; }
		public int VideoEventRecoverTime { get; set; }
		public int VideoRetryRecoverTime { get; set; }
		public int ServerEventId { get; set; }
		public int EventRemainTime { get; set; }
		public int EventPackEventId { get; set; }
		public int EventPackRemainTime { get; set; }
		public int CurrentEventRewardLevel { get; set; }
		public bool Inited { get; set; }
		/// <summary>
		/// SignOutTime is the point that ProjectRoot hands to ResumeUpdateGameTime to catch up the
		/// time spent away.
		/// </summary>
		public DateTime LaunchTime { get; set; }
		public DateTime SignOutTime { get; set; }
		public string LaunchVersion { get; set; }
		/// <summary>
		/// Copied into GameTime.CurrentGameTime when the game starts.
		/// </summary>
		public float GameTime { get; set; }
		public bool ShowDinerLevelUp { get; set; }
		public bool NeedFacebookSave { get; set; }

		public bool HasUserRefund
		{
			get { return _hasUserRefund; }
			set
			{
				if (_hasUserRefund == value)
					return;
				_hasUserRefund = value;
				OnPropertyChanged(nameof(HasUserRefund));
			}
		}

		/// <summary>
		/// Fields marked Ignore have no table column, so a row read from the database leaves them
		/// at their defaults.
		/// </summary>
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public bool HasAchievementReward { get; set; }

		/// <summary>
		/// Notifies like the stored flags but is not saved, so it starts false on each load.
		/// </summary>
		[Ignore]
		public bool HasServerMail
		{
			get { return _hasServerMail; }
			set
			{
				if (_hasServerMail == value)
					return;
				_hasServerMail = value;
				OnPropertyChanged(nameof(HasServerMail));
			}
		}

		[Ignore]
		public DinerLevel CurrentDinerLevel { get; set; }
		[Ignore]
		public DinerLevel NextDinerLevel { get; set; }
		[Ignore]
		public InventoryLevel CurrentInventoryLevel { get; set; }
		[Ignore]
		public InventoryLevel NextInventoryLevel { get; set; }
		[Ignore]
		public Npc CurrentNpc { get; set; }
		[Ignore]
		public EventReward NextEventReward { get; set; }

		void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
