using UnityEngine;

namespace QUARENEX.Views
{
	/// <summary>
	/// The game screen's menu bar with its new-item notices.
	/// </summary>
	public class HUDView : BaseUIView
	{
		public GameObject ToolPanel;
		public GameObject NewUpgradeNotice;
		public GameObject NewCustomizationNotice;

		/// <summary>
		/// The menu that is selected ("Kitchen", "Cook", or "None").
		/// </summary>
		public string CurrentMenu { get; private set; }

		public void ToggleMenu(string menuType, bool showHUD)
		{
			CurrentMenu = menuType;
			if (menuType == "Kitchen")
				ViewManager.HideAnimatedBackground();
			gameObject.SetActive(showHUD);
		}

		public void ShowToolPanel()
		{
			ToolPanel.SetActive(true);
		}

		public void RefreshNewUpgradeNotice()
		{
			NewUpgradeNotice.SetActive(UserService.HasNewPlayerSkill());
		}

		public void RefreshNewCustomizationNotice()
		{
			NewCustomizationNotice.SetActive(UserService.HasNewCustomization());
		}
	}
}
