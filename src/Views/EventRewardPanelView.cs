using System.Collections.Generic;

namespace QUARENEX.Views
{
	/// <summary>
	/// Shows the event rewards just collected.
	/// </summary>
	public class EventRewardPanelView : BasePanelView
	{
		public List<int> RewardIdList { get; private set; }

		public void Init(List<int> rewardIdList)
		{
			RewardIdList = rewardIdList;
			RefreshLanguage();
		}
	}
}
