/*
 * Fills each listed Text from UserService, using the Text object's own name as the lookup key.
 */
using QUARENEX.Services;
using Melsatra;
using PSM;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;

namespace QUARENEX.Views
{
	public abstract class BaseUIView : BaseView
	{
		public List<Text> UITextList = new List<Text>();

		public virtual void RefreshLanguage()
		{
			foreach (var item in UITextList)
			{
				if (item != null)
				{
					// Renaming the Text object changes the key, and with it the text shown.
					item.text = UserService.GetUIText(item.name);
				}
				else
				{
					Debug.LogWarning(gameObject.name + " has null UIText element");
				}
			}
		}
	}
}
