namespace QUARENEX.Views
{
	/// <summary>
	/// The player's profile.
	/// </summary>
	public class ProfilePanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
