namespace QUARENEX.Views
{
	/// <summary>
	/// A loading message that stays up until its caller closes it.
	/// </summary>
	public class LoadingTextView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
