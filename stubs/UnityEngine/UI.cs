// Stand-in for the game engine (UnityEngine.UI and friends): UI components as plain data, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	public class Sprite : Object
	{
	}
}

namespace UnityEngine.U2D
{
	/// <summary>
	/// Holds no art: every sprite asked for is a blank one with that name.
	/// </summary>
	public class SpriteAtlas : Object
	{
		public Sprite GetSprite(string name)
		{
			return new Sprite { name = name };
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		/// <summary>
		/// Sprites carry no size here, so this leaves the image as it is.
		/// </summary>
		public void SetNativeSize()
		{
		}
	}

	public class Button : MonoBehaviour
	{
	}

	public class ScrollRect : MonoBehaviour
	{
	}

	public class LayoutGroup : MonoBehaviour
	{
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
	}

	/// <summary>
	/// Outline derives from Shadow, so GetComponents&lt;Shadow&gt; finds both.
	/// </summary>
	public class Shadow : MonoBehaviour
	{
		public Color effectColor = new Color(0, 0, 0, 0.5f);
	}

	public class Outline : Shadow
	{
	}
}
