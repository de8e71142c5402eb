using UnityEngine;

namespace QUARENEX.Views
{
	/// <summary>
	/// Outline and shadow colours that match the button sprites of the same colour.
	/// </summary>
	public static class OutlineColor
	{
		public static readonly Color BlueOutline = new Color(30 / 255f, 96 / 255f, 168 / 255f, 1f);
		public static readonly Color GreenOutline = new Color(44 / 255f, 128 / 255f, 52 / 255f, 1f);
		public static readonly Color PurpleOutline = new Color(112 / 255f, 62 / 255f, 166 / 255f, 1f);
	}
}
