// Stand-in for the game engine (UnityEngine): objects, GameObjects with components and the transform tree, headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object compares equal to null, as in the engine.
	/// </summary>
	public class Object
	{
		private string _name = string.Empty;
		internal bool _destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a._destroyed;
			bool bNull = (object)b == null || b._destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == other as Object;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Clones the GameObject hierarchy of original (a GameObject or one of its components) under
		/// parent. Serialized fields (public ones) are copied, and references that point inside the
		/// cloned hierarchy are pointed at their clones. The clone's behaviours wake up before this
		/// returns.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			var component = original as Component;
			var source = component != null ? component.gameObject : (GameObject)(Object)original;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var clone = CloneGameObject(source, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map)
			{
				var sourceComponent = pair.Key as Component;
				if (sourceComponent != null && !(sourceComponent is Transform))
					CopyFields(sourceComponent, (Component)pair.Value, map);
			}
			if (parent != null)
				clone.transform.AttachTo(parent, -1);
			foreach (var cloned in map.Values)
			{
				var go = cloned as GameObject;
				if (go != null)
					GameObject.s_all.Add(go);
			}
			clone.RefreshActive();
			return (T)map[original];
		}

		private static GameObject CloneGameObject(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name, source.transform.GetType(), false);
			clone._activeSelf = source._activeSelf;
			map[source] = clone;
			clone.transform.CopyFrom(source.transform);
			map[source.transform] = clone.transform;
			foreach (var component in source._components)
			{
				if (component is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy._gameObject = clone;
				clone._components.Add(copy);
				map[component] = copy;
			}
			foreach (var child in source.transform._children)
			{
				var childClone = CloneGameObject(child.gameObject, map);
				childClone.transform._parent = clone.transform;
				clone.transform._children.Add(childClone.transform);
			}
			return clone;
		}

		private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			var behaviour = source as Behaviour;
			if (behaviour != null)
				((Behaviour)target)._enabled = behaviour._enabled;
			for (var type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly)
						continue;
					var fieldType = field.FieldType;
					var value = field.GetValue(source);
					if (fieldType.IsValueType || fieldType == typeof(string))
						field.SetValue(target, value);
					else if (typeof(Object).IsAssignableFrom(fieldType))
						field.SetValue(target, Remap(value, map));
					else if (value == null)
						field.SetValue(target, null);
					else if (fieldType.IsArray)
					{
						var array = (Array)value;
						var copy = Array.CreateInstance(fieldType.GetElementType(), array.Length);
						for (var i = 0; i < array.Length; i++)
							copy.SetValue(Remap(array.GetValue(i), map), i);
						field.SetValue(target, copy);
					}
					else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						var copy = (IList)Activator.CreateInstance(fieldType);
						foreach (var item in (IList)value)
							copy.Add(Remap(item, map));
						field.SetValue(target, copy);
					}
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			var obj = value as Object;
			Object mapped;
			if ((object)obj != null && map.TryGetValue(obj, out mapped))
				return mapped;
			return value;
		}

		/// <summary>
		/// Takes a GameObject out of the scene (with its children), or a component off its
		/// GameObject, at once: OnDisable and OnDestroy run on the behaviours that woke up.
		/// </summary>
		public static void Destroy(Object obj)
		{
			var go = obj as GameObject;
			if (go != null)
			{
				go.DestroyNow();
				return;
			}
			var component = obj as Component;
			if (component != null && !component._destroyed && !(component is Transform))
			{
				component._gameObject._components.Remove(component);
				component.DestroyNow();
			}
		}
	}

	public class GameObject : Object
	{
		/// <summary>
		/// Every GameObject in the scene, in creation order.
		/// </summary>
		internal static readonly List<GameObject> s_all = new List<GameObject>();

		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _active;
		private Transform _transform;

		public GameObject(string name) : this(name, typeof(Transform), true)
		{
		}

		internal GameObject(string name, Type transformType, bool register)
		{
			this.name = name;
			_transform = (Transform)Activator.CreateInstance(transformType, true);
			_transform._gameObject = this;
			_components.Add(_transform);
			if (register)
			{
				_active = true;
				s_all.Add(this);
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return _active; }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
				return;
			_activeSelf = value;
			RefreshActive();
		}

		/// <summary>
		/// Brings activeInHierarchy up to date for this object and its children, running Awake,
		/// OnEnable or OnDisable where it changed.
		/// </summary>
		internal void RefreshActive()
		{
			var parent = _transform._parent;
			var active = _activeSelf && (parent == null || parent.gameObject._active);
			if (active != _active)
			{
				_active = active;
				foreach (var component in _components.ToArray())
				{
					var behaviour = component as MonoBehaviour;
					if (behaviour == null || behaviour._destroyed || _active != active)
						continue;
					if (active)
						behaviour.Activate();
					else
						behaviour.Deactivate();
				}
			}
			foreach (var child in _transform._children.ToArray())
				child.gameObject.RefreshActive();
		}

		public static GameObject Find(string name)
		{
			foreach (var go in s_all)
			{
				if (go._active && go.name == name)
					return go;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adding a RectTransform replaces the plain Transform, keeping its place in the tree; an
		/// object has one transform, so adding another gives that one.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
				{
					var rect = new RectTransform();
					rect._gameObject = this;
					rect.TakeOver(_transform);
					_components[0] = rect;
					_transform = rect;
				}
				return _transform;
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null && _active)
				behaviour.Activate();
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (var component in _components)
			{
				if (component is T)
					return (T)(object)component;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var component in _components)
			{
				if (component is T)
					list.Add((T)(object)component);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Depth first through this object and its children; only active objects count.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			if (!_active)
				return default(T);
			var found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (var child in _transform._children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		internal void DestroyNow()
		{
			if (_destroyed)
				return;
			foreach (var child in _transform._children.ToArray())
				child.gameObject.DestroyNow();
			foreach (var component in _components.ToArray())
				component.DestroyNow();
			_active = false;
			_transform.Detach();
			s_all.Remove(this);
			_destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		/// <summary>
		/// A component's name is its GameObject's name.
		/// </summary>
		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}

	/// <summary>
	/// Positions are kept as plain offsets: a position is the sum of the local positions up the
	/// tree (no rotation or scale is applied).
	/// </summary>
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;

		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return _parent; }
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public Vector3 position
		{
			get
			{
				var p = _localPosition;
				for (var t = _parent; t != null; t = t._parent)
					p = new Vector3(p.x + t._localPosition.x, p.y + t._localPosition.y, p.z + t._localPosition.z);
				return p;
			}
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var p = position;
			return new Vector3(point.x - p.x, point.y - p.y, point.z - p.z);
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public void SetParent(Transform parent)
		{
			AttachTo(parent, -1);
			gameObject.RefreshActive();
		}

		public void SetAsFirstSibling()
		{
			AttachTo(_parent, 0);
		}

		public void SetAsLastSibling()
		{
			AttachTo(_parent, -1);
		}

		internal void AttachTo(Transform parent, int index)
		{
			Detach();
			_parent = parent;
			if (parent != null)
			{
				if (index < 0)
					parent._children.Add(this);
				else
					parent._children.Insert(index, this);
			}
		}

		internal void Detach()
		{
			if (_parent != null)
				_parent._children.Remove(this);
			_parent = null;
		}

		internal virtual void CopyFrom(Transform source)
		{
			_localPosition = source._localPosition;
			localScale = source.localScale;
		}

		/// <summary>
		/// Takes the place of old in the tree: same parent slot, same children, same geometry.
		/// </summary>
		internal void TakeOver(Transform old)
		{
			CopyFrom(old);
			var oldParent = old._parent;
			if (oldParent != null)
			{
				var index = oldParent._children.IndexOf(old);
				oldParent._children[index] = this;
				_parent = oldParent;
			}
			foreach (var child in old._children)
			{
				child._parent = this;
				_children.Add(child);
			}
			old._destroyed = true;
		}
	}

	/// <summary>
	/// Anchors are taken as centred, so anchoredPosition is the local position and rect is the
	/// sizeDelta around the pivot.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition
		{
			get { return new Vector2(_localPosition.x, _localPosition.y); }
			set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
		}

		internal override void CopyFrom(Transform source)
		{
			base.CopyFrom(source);
			var rect = source as RectTransform;
			if (rect != null)
				sizeDelta = rect.sizeDelta;
		}
	}
}
