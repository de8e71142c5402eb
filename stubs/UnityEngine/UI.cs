// Stand-in for the game engine (UnityEngine.UI and friends): UI components as plain data, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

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

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			_listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (var listener in _listeners.ToArray())
				listener();
		}

		/// <summary>
		/// For Instantiate: a copy whose listeners call the clones of their targets.
		/// </summary>
		internal UnityEvent CloneRemapped(Func<object, object> remap)
		{
			var copy = new UnityEvent();
			foreach (var listener in _listeners)
			{
				var target = remap(listener.Target);
				copy._listeners.Add(target == listener.Target ? listener : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, listener.Method));
			}
			return copy;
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

	/// <summary>
	/// The host taps a button by invoking onClick; the engine only delivers taps to a button that
	/// is active in the hierarchy and enabled.
	/// </summary>
	public class Button : MonoBehaviour
	{
		public UnityEvent onClick = new UnityEvent();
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
