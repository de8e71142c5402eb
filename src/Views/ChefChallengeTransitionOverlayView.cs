namespace QUARENEX.Views
{
	/// <summary>
	/// The overlay shown on the way into the chef challenge.
	/// </summary>
	public class ChefChallengeTransitionOverlayView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
