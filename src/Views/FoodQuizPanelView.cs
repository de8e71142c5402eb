namespace QUARENEX.Views
{
	/// <summary>
	/// A customer's food quiz.
	/// </summary>
	public class FoodQuizPanelView : BasePanelView
	{
		public int NpcId { get; private set; }

		public void Init(int npcId)
		{
			NpcId = npcId;
			RefreshLanguage();
		}
	}
}
