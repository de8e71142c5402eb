// Stand-in for the game engine (UnityEngine): the behaviour life cycle, coroutines, Invoke and the frame loop that the host runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The engine messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy,
	/// OnApplicationPause, OnApplicationQuit) are found by name on the class or its bases, private
	/// ones included. An exception thrown by one is logged and the frame goes on.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal bool _awoken;
		internal bool _onEnableCalled;
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			EngineLoop.s_coroutines.Add(coroutine);
			coroutine.MoveNext();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach (var coroutine in EngineLoop.s_coroutines)
			{
				if (coroutine._owner == this)
					coroutine._done = true;
			}
		}

		/// <summary>
		/// Calls the method of that name (private ones too) once the clock has moved on by time
		/// seconds. It runs while the behaviour is disabled or inactive, not once it is destroyed.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			MethodInfo method = null;
			for (var type = GetType(); method == null && type != null; type = type.BaseType)
				method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method == null)
			{
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			EngineLoop.s_invokes.Add(new EngineLoop.PendingInvoke { Owner = this, Method = method, Due = Time.s_time + time });
		}

		internal void Activate()
		{
			if (!_awoken)
			{
				_awoken = true;
				CallMessage("Awake");
			}
			if (_enabled && !_onEnableCalled && gameObject._active && !_destroyed)
			{
				_onEnableCalled = true;
				CallMessage("OnEnable");
			}
		}

		/// <summary>
		/// The object left the active scene: OnDisable, and its coroutines stop.
		/// </summary>
		internal void Deactivate()
		{
			if (_onEnableCalled)
			{
				_onEnableCalled = false;
				CallMessage("OnDisable");
			}
			StopAllCoroutines();
		}

		internal override void OnEnabledChanged()
		{
			if (!_awoken || !gameObject._active)
				return;
			if (_enabled && !_onEnableCalled)
			{
				_onEnableCalled = true;
				CallMessage("OnEnable");
			}
			else if (!_enabled && _onEnableCalled)
			{
				_onEnableCalled = false;
				CallMessage("OnDisable");
			}
		}

		internal override void DestroyNow()
		{
			if (_destroyed)
				return;
			if (_onEnableCalled)
			{
				_onEnableCalled = false;
				CallMessage("OnDisable");
			}
			StopAllCoroutines();
			if (_awoken)
				CallMessage("OnDestroy");
			_destroyed = true;
		}

		internal object CallMessage(string name, params object[] args)
		{
			var method = FindMessage(name);
			if (method == null)
				return null;
			try
			{
				return method.Invoke(this, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		private MethodInfo FindMessage(string name)
		{
			Dictionary<string, MethodInfo> messages;
			if (!s_messages.TryGetValue(GetType(), out messages))
			{
				messages = new Dictionary<string, MethodInfo>();
				foreach (var message in new[] { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy", "OnApplicationPause", "OnApplicationQuit" })
				{
					var parameters = message == "OnApplicationPause" ? new[] { typeof(bool) } : Type.EmptyTypes;
					for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
					{
						var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
						if (method != null)
						{
							messages[message] = method;
							break;
						}
					}
				}
				s_messages[GetType()] = messages;
			}
			MethodInfo found;
			messages.TryGetValue(name, out found);
			return found;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public class WaitForSecondsRealtime
	{
		internal readonly float _seconds;

		public WaitForSecondsRealtime(float time)
		{
			_seconds = time;
		}
	}

	/// <summary>
	/// A running coroutine. A yielded IEnumerator runs nested at once; WaitForSeconds and
	/// WaitForSecondsRealtime wait on the frame clock; anything else waits one frame.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool _done;
		private double _resumeAt;
		private bool _realtime;
		internal int _frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_stack.Push(routine);
			_frame = Time.s_frameCount;
		}

		internal bool Due
		{
			get { return !_done && (_realtime ? Time.s_realtime : Time.s_time) >= _resumeAt; }
		}

		internal void MoveNext()
		{
			_resumeAt = 0;
			while (!_done)
			{
				var top = _stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					_done = true;
					return;
				}
				if (!moved)
				{
					_stack.Pop();
					if (_stack.Count == 0)
						_done = true;
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator)
				{
					_stack.Push((IEnumerator)current);
					continue;
				}
				if (current is WaitForSeconds)
				{
					_realtime = false;
					_resumeAt = Time.s_time + ((WaitForSeconds)current)._seconds;
				}
				else if (current is WaitForSecondsRealtime)
				{
					_realtime = true;
					_resumeAt = Time.s_realtime + ((WaitForSecondsRealtime)current)._seconds;
				}
				return;
			}
		}
	}

	/// <summary>
	/// The host's side of the engine: it runs the frames and the application events.
	/// </summary>
	public static class EngineLoop
	{
		internal class PendingInvoke
		{
			public MonoBehaviour Owner;
			public MethodInfo Method;
			public double Due;
		}

		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();

		/// <summary>
		/// Set by the host: builds the objects of the scene with that build index. A
		/// SceneManager.LoadScene call destroys every object at the start of the next frame and
		/// then calls this.
		/// </summary>
		public static Action<int> BuildScene;

		/// <summary>
		/// One frame of deltaTime seconds: a requested scene load, the clock moves on, then pending
		/// Start calls, Update on every active and enabled behaviour, due Invoke calls, due
		/// coroutines and the tweens.
		/// </summary>
		public static void Step(float deltaTime)
		{
			var scene = SceneManagement.SceneManager.s_pendingScene;
			if (scene >= 0)
			{
				SceneManagement.SceneManager.s_pendingScene = -1;
				DestroyObjects();
				if (BuildScene != null)
					BuildScene(scene);
			}

			Time.s_frameCount++;
			Time.deltaTime = deltaTime;
			Time.s_time += deltaTime;
			Time.s_realtime += deltaTime;

			foreach (var behaviour in LiveBehaviours())
			{
				if (!behaviour._started && behaviour._enabled && behaviour.gameObject._active && !behaviour._destroyed)
				{
					behaviour._started = true;
					var routine = behaviour.CallMessage("Start") as IEnumerator;
					if (routine != null)
						behaviour.StartCoroutine(routine);
				}
			}

			foreach (var behaviour in LiveBehaviours())
			{
				if (behaviour._started && behaviour._enabled && behaviour.gameObject._active && !behaviour._destroyed)
					behaviour.CallMessage("Update");
			}

			foreach (var invoke in s_invokes.ToArray())
			{
				if (invoke.Due > Time.s_time)
					continue;
				s_invokes.Remove(invoke);
				if (invoke.Owner._destroyed)
					continue;
				try
				{
					invoke.Method.Invoke(invoke.Owner, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}

			foreach (var coroutine in s_coroutines.ToArray())
			{
				if (coroutine._frame != Time.s_frameCount && coroutine.Due)
					coroutine.MoveNext();
			}
			s_coroutines.RemoveAll(x => x._done);

			DG.Tweening.DOTween.Step(deltaTime);
		}

		/// <summary>
		/// The application goes to or comes back from the background.
		/// </summary>
		public static void Pause(bool paused)
		{
			foreach (var behaviour in LiveBehaviours())
			{
				if (behaviour.gameObject._active && !behaviour._destroyed)
					behaviour.CallMessage("OnApplicationPause", paused);
			}
		}

		/// <summary>
		/// The application quits: OnApplicationQuit on the active behaviours, and the preferences
		/// are saved.
		/// </summary>
		public static void Quit()
		{
			foreach (var behaviour in LiveBehaviours())
			{
				if (behaviour.gameObject._active && !behaviour._destroyed)
					behaviour.CallMessage("OnApplicationQuit");
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Destroys every object, tween, coroutine and pending Invoke, and sets the clock back to
		/// zero, for a fresh scene.
		/// </summary>
		public static void DestroyAll()
		{
			DestroyObjects();
			SceneManagement.SceneManager.s_pendingScene = -1;
			s_coroutines.Clear();
			s_invokes.Clear();
			DG.Tweening.DOTween.s_tweens.Clear();
			Time.s_frameCount = 0;
			Time.deltaTime = 0;
			Time.s_time = 0;
			Time.s_realtime = 0;
		}

		private static void DestroyObjects()
		{
			while (GameObject.s_all.Count > 0)
			{
				var root = GameObject.s_all[0].transform;
				while (root._parent != null)
					root = root._parent;
				Object.Destroy(root.gameObject);
			}
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in GameObject.s_all)
			{
				foreach (var component in go._components)
				{
					var behaviour = component as MonoBehaviour;
					if (behaviour != null)
						list.Add(behaviour);
				}
			}
			return list;
		}
	}
}
