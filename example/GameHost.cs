/*
 * Builds a Unity scene in code, starts it through EngineLoop and drives it from text commands.
 * BuildScene makes an inactive ProjectRoot with its managers. It then fills the public fields of
 * ViewManager and of the listed panels with new child objects through Fill, SharedComponent and
 * AddChild, and only then activates the root. Commands reach views by reflection: FindView picks a
 * component by type name and index, and Call converts text arguments to parameter types and
 * invokes the method. Start, Wait and every call end with Settle, so frames run and Root can start
 * before results are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Melsatra;
using QUARENEX.Managers;
using QUARENEX.Services;
using QUARENEX.Views;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace QUARENEX.Example
{
	/// <summary>
	/// The host's part: builds the scene objects that the engine would load from the game's scene
	/// (ProjectRoot with the managers, every panel with its UI fields, the element prefabs), starts
	/// it and runs frames. Taps call a view's public handler as its button would.
	/// </summary>
	public class GameHost
	{
		/// <summary>Seconds of game time in one frame while waiting.</summary>
		public const float FrameTime = 0.25f;
		/// <summary>
		/// Number of children made for each empty list-of-components field; a field named Items
		/// gets children Items0 to Items8.
		/// </summary>
		const int ListSize = 9;

		/// <summary>
		/// Panels added directly under ProjectRoot at depth 1, after the ViewManager's own fields
		/// are filled.
		/// </summary>
		static readonly Type[] ScenePanels = { typeof(OptionPanelView), typeof(AchievementPanelView), typeof(ShopPanelView), typeof(PassIAPPanelView) };
		/// <summary>
		/// Keys join the owning component's type name and the GameObject field name; a match makes
		/// that field a template under the prefab holder carrying the given component, instead of
		/// an empty child under the owner.
		/// </summary>
		static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
		{
			{ "AchievementPanelView.ElementPrefab", typeof(AchievementElementView) },
			{ "ShopPanelView.ElementPrefab", typeof(ShopBuyElementView) },
			{ "PassIAPPanelView.ElementPrefab", typeof(PassIAPElementView) },
			{ "ShopGachaPanelView.TilePrefab", typeof(ShopGachaTileView) },
		};

		/// <summary>
		/// Inactive object outside ProjectRoot that parents prefab templates, so FindView, which
		/// searches only under Root, does not return them.
		/// </summary>
		GameObject _prefabHolder;

		public ProjectRoot Root { get; private set; }

		public UserService UserService
		{
			// Resolved from SC on each access rather than stored.
			get { return SC.Resolve<UserService>(); }
		}

		public GameHost()
		{
			// Lets the engine loop rebuild the scene through this host; the hook's argument is
			// ignored.
			EngineLoop.BuildScene = _ => BuildScene();
		}

		public void Start()
		{
			EngineLoop.DestroyAll();
			BuildScene();
			Settle();
		}

		/// <summary>
		/// Runs the frames of a given number of seconds of game time.
		/// </summary>
		public void Wait(float seconds)
		{
			// Steps in fixed 0.25 s frames until at least the requested time has passed: Wait(1)
			// runs 4 frames, Wait(0.3) runs 2 frames, and Wait(0) runs none before Settle adds its
			// own.
			for (var time = 0f; time < seconds; time += FrameTime)
			{
				EngineLoop.Step(FrameTime);
			}
			Settle();
		}

		/// <summary>
		/// Calls a public method of a view with arguments given as text, then lets a few frames
		/// pass so that delayed calls run.
		/// </summary>
		public object Tap(string viewName, string methodName, params string[] args)
		{
			return Call(FindView(viewName), methodName, args);
		}

		public object CallService(string methodName, params string[] args)
		{
			return Call(UserService, methodName, args);
		}

		object Call(object view, string methodName, string[] args)
		{
			// Picks the first public instance method with that name whose required parameter count
			// is at most the argument count and whose total parameter count is at least it; with
			// overloads, reflection order decides, and no match makes First throw.
			var method = view.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.First(x => x.Name == methodName && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
			var parameters = method.GetParameters();
			var values = new object[parameters.Length];
			for (var i = 0; i < parameters.Length; i++)
			{
				// Missing trailing arguments take the declared default, so args {"3"} for M(int a,
				// int b = 5) give {3, 5}.
				values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
			}
			object result;
			try
			{
				// Exceptions from the method arrive wrapped by Invoke; Settle in finally still
				// runs the frames even when the call fails.
				result = method.Invoke(view, values);
			}
			finally
			{
				Settle();
			}
			return result;
		}

		/// <summary>
		/// The texts that a view displays: every active Text under it, with its path.
		/// </summary>
		public List<string> Show(string viewName)
		{
			var view = FindView(viewName);
			var lines = new List<string>();
			if (view.gameObject.activeInHierarchy)
				CollectTexts(view.transform, view.name, lines);
			else
				lines.Add(view.name + " is not shown");
			return lines;
		}

		public Component FindView(string viewName)
		{
			var parts = viewName.Split('#');
			// "ShopBuyElementView#2" asks for the third match and no # means the first. The index
			// counts active matches when enough are active, otherwise all matches: with 2 active
			// of 5, #3 indexes all 5.
			var index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
			var all = new List<Component>();
			CollectComponents(Root.transform, parts[0], all);
			var active = all.Where(x => x.gameObject.activeInHierarchy).ToList();
			var list = active.Count > index ? active : all;
			if (list.Count <= index)
				throw new ArgumentException("no view " + viewName);
			return list[index];
		}

		void Settle()
		{
			// Runs 0.2 s of game time in four 0.05 s frames, then zero-length frames until Root
			// reports Started, at most 1000 of them.
			for (var i = 0; i < 4; i++)
			{
				EngineLoop.Step(0.05f);
			}
			for (var i = 0; i < 1000 && !Root.Started; i++)
			{
				EngineLoop.Step(0f);
			}
		}

		static void CollectComponents(Transform transform, string typeName, List<Component> found)
		{
			// Matches the exact runtime type name, so a base class name finds nothing; the walk is
			// depth first and includes inactive objects.
			found.AddRange(transform.gameObject.GetComponents<Component>().Where(x => x.GetType().Name == typeName));
			for (var i = 0; i < transform.childCount; i++)
			{
				CollectComponents(transform.GetChild(i), typeName, found);
			}
		}

		static void CollectTexts(Transform transform, string path, List<string> lines)
		{
			foreach (var text in transform.gameObject.GetComponents<Text>())
			{
				// Empty texts are skipped, and so is any child that is itself inactive, with its
				// whole subtree; each line carries the slash-joined object names from the view
				// down.
				if (!string.IsNullOrEmpty(text.text))
					lines.Add(path + ": " + text.text);
			}
			for (var i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i);
				if (child.gameObject.activeSelf)
					CollectTexts(child, path + "/" + child.name, lines);
			}
		}

		static object Convert(string value, Type type)
		{
			// Enums parse by member name or number, strings pass through, and other types use
			// invariant-culture conversion, so "1.5" becomes 1.5 whatever the machine's locale.
			if (type.IsEnum)
				return Enum.Parse(type, value);
			if (type == typeof(string))
				return value;
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		#region Scene

		void BuildScene()
		{
			var rootObject = new GameObject("ProjectRoot");
			// Root stays inactive while components are added and fields filled, and becomes active
			// only at the end.
			rootObject.SetActive(false);
			Root = rootObject.AddComponent<ProjectRoot>();
			Root.ViewManager = rootObject.AddComponent<ViewManager>();
			Root.SoundManager = rootObject.AddComponent<SoundManager>();
			Root.UpdateManager = rootObject.AddComponent<UpdateManager>();

			_prefabHolder = new GameObject("Prefabs");
			_prefabHolder.SetActive(false);

			// ViewManager is filled first so SharedComponent can hand its field values to the
			// panels built next.
			Fill(Root.ViewManager, rootObject, 0);
			foreach (var panelType in ScenePanels)
			{
				AddChild(rootObject, panelType.Name, panelType, 1);
			}
			rootObject.SetActive(true);
		}

		/// <summary>
		/// Gives every public engine-typed field that is still empty an object of its own under
		/// the owner, as the scene would.
		/// </summary>
		void Fill(Component owner, GameObject ownerObject, int depth)
		{
			foreach (var field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				var type = field.FieldType;
				var current = field.GetValue(owner);
				// SpriteAtlas fields get a new atlas even when already set.
				if (type == typeof(SpriteAtlas))
				{
					field.SetValue(owner, new SpriteAtlas());
				}
				else if (type == typeof(GameObject) && current == null)
				{
					Type prefabComponent;
					if (Prefabs.TryGetValue(owner.GetType().Name + "." + field.Name, out prefabComponent))
						field.SetValue(owner, AddChild(_prefabHolder, field.Name, prefabComponent, depth + 1).gameObject);
					else
						field.SetValue(owner, AddChild(ownerObject, field.Name, null, depth + 1).gameObject);
				}
				else if (typeof(Component).IsAssignableFrom(type) && current == null)
				{
					// Managers and ViewManager-held components are reused. While ViewManager
					// itself is being filled, its fields are still null here, so each gets a new
					// child.
					field.SetValue(owner, SharedComponent(type) ?? AddChild(ownerObject, field.Name, type, depth + 1));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Component).IsAssignableFrom(type.GetGenericArguments()[0])
					&& (current == null || ((IList)current).Count == 0))
				{
					// Null or empty lists are replaced by a new list of ListSize fresh children.
					var list = (IList)Activator.CreateInstance(type);
					for (var i = 0; i < ListSize; i++)
					{
						list.Add(AddChild(ownerObject, field.Name + i, type.GetGenericArguments()[0], depth + 1));
					}
					field.SetValue(owner, list);
				}
			}
		}

		Component SharedComponent(Type type)
		{
			// Manager and root types come from the ProjectRoot object; other types come from the
			// first ViewManager field of exactly that type, or null when there is none.
			if (type == typeof(ViewManager) || type == typeof(SoundManager) || type == typeof(UpdateManager) || type == typeof(ProjectRoot))
				return Root.gameObject.GetComponents<Component>().First(x => type.IsInstanceOfType(x));
			var viewManagerField = typeof(ViewManager).GetFields().FirstOrDefault(x => x.FieldType == type);
			return viewManagerField == null ? null : (Component)viewManagerField.GetValue(Root.ViewManager);
		}

		Component AddChild(GameObject parent, string name, Type componentType, int depth)
		{
			var child = new GameObject(name);
			child.SetActive(false);
			child.transform.SetParent(parent.transform);
			var rectTransform = child.AddComponent<RectTransform>();
			// A plain object or a Transform-typed field gets just the RectTransform and is active.
			if (componentType == null || typeof(Transform).IsAssignableFrom(componentType))
			{
				child.SetActive(true);
				return rectTransform;
			}

			if (componentType == typeof(ScrollRect))
				rectTransform.sizeDelta = new Vector2(10000, 10000);
			var component = child.AddComponent(componentType);
			// Views at depths 1 to 3 are filled, and a view made at depth 4 keeps empty fields,
			// which ends nesting of views that reference each other.
			if (component is BaseView && depth < 4)
			{
				Fill(component, child, depth);
				if (child.GetComponentInChildren<VerticalLayoutGroup>() == null && component is BasePanelView)
					AddChild(child, "Content", typeof(VerticalLayoutGroup), depth + 1);
			}
			// Panels and animated backgrounds start hidden; everything else is active once built.
			child.SetActive(!(component is BasePanelView) && !(component is AnimatedBackgroundView));
			return component;
		}

		#endregion
	}
}
