/*
 * Stores one SQLite row per shop gacha, keyed by its id, with the current energy and the time left
 * until it refreshes. Both stored values notify watchers only when they change, while MaxEnergy
 * and the linked gacha live in memory only.
 */
using System.ComponentModel;
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's energy for one shop gacha. Energy and EnergyRefreshRemainTime raise
	/// PropertyChanged, since the shop panel watches them.
	/// </summary>
	public class UserShopGacha : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		int _energy;
		int _energyRefreshRemainTime;

		[PrimaryKey]
		public int ShopGachaId { get; set; }

		public int Energy
		{
			get { return _energy; }
			set
			{
				// An equal value returns early, so watchers are not told of a change that did not
				// happen.
				if (_energy == value)
					return;
				_energy = value;
				OnPropertyChanged(nameof(Energy));
			}
		}

		public int EnergyRefreshRemainTime
		{
			get { return _energyRefreshRemainTime; }
			set
			{
				if (_energyRefreshRemainTime == value)
					return;
				_energyRefreshRemainTime = value;
				OnPropertyChanged(nameof(EnergyRefreshRemainTime));
			}
		}

		[Ignore]
		public int MaxEnergy { get; set; }
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public ShopGacha ShopGacha { get; set; }

		void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
