using System.ComponentModel;
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's progress in one achievement type. Amount and Level raise PropertyChanged,
	/// since the achievement list rows watch them.
	/// </summary>
	public class UserAchievement : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		int _amount;
		int _level;

		[PrimaryKey, AutoIncrement]
		public int AchievementId { get; set; }
		public string AchievementType { get; set; }
		public bool SocialAchievementSubmitted { get; set; }

		public int Amount
		{
			get { return _amount; }
			set
			{
				if (_amount == value)
					return;
				_amount = value;
				OnPropertyChanged(nameof(Amount));
			}
		}

		public int Level
		{
			get { return _level; }
			set
			{
				if (_level == value)
					return;
				_level = value;
				OnPropertyChanged(nameof(Level));
			}
		}

		[Ignore]
		public Achievement Achievement { get; set; }

		void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
