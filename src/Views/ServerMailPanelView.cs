namespace QUARENEX.Views
{
	/// <summary>
	/// The player's mail from the game server.
	/// </summary>
	public class ServerMailPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
