// Stand-in for DOTween (DG.Tweening): tweens run on the engine stand-in's frame loop, reach their end value and then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		OutQuad,
		OutBack
	}

	/// <summary>
	/// Starts on the next frame, reading the start value then; each frame moves it on by the
	/// frame time and sets the eased value between start and end, and the last one sets the end
	/// value itself.
	/// </summary>
	public class Tween
	{
		internal object _target;
		internal float _duration;
		internal float _elapsed;
		internal bool _started;
		internal bool _active = true;
		internal Ease _ease = Ease.OutQuad;
		internal float _overshoot = 1.70158f;
		internal TweenCallback _onComplete;
		internal Action _begin;
		internal Action<float> _apply;

		internal float Evaluate(float t)
		{
			if (_ease == Ease.OutBack)
			{
				t -= 1;
				return t * t * ((_overshoot + 1) * t + _overshoot) + 1;
			}
			return -t * (t - 2);
		}
	}

	public sealed class Tweener : Tween
	{
	}

	public static class DOTween
	{
		internal static readonly List<Tween> s_tweens = new List<Tween>();

		internal static Tweener To(object target, float duration, Action begin, Action<float> apply)
		{
			var tween = new Tweener { _target = target, _duration = duration, _begin = begin, _apply = apply };
			s_tweens.Add(tween);
			return tween;
		}

		/// <summary>
		/// Called by the frame loop. A tween whose target object was destroyed is dropped.
		/// </summary>
		internal static void Step(float deltaTime)
		{
			foreach (var tween in s_tweens.ToArray())
			{
				if (!tween._active)
					continue;
				var target = tween._target as UnityEngine.Object;
				if ((object)target != null && target == null)
				{
					tween._active = false;
					continue;
				}
				if (!tween._started)
				{
					tween._started = true;
					tween._begin();
				}
				tween._elapsed += deltaTime;
				if (tween._elapsed < tween._duration)
				{
					tween._apply(tween.Evaluate(tween._elapsed / tween._duration));
					continue;
				}
				tween._apply(1f);
				tween._active = false;
				if (tween._onComplete != null)
					tween._onComplete();
			}
			s_tweens.RemoveAll(x => !x._active);
		}

		internal static float Lerp(float a, float b, float t)
		{
			return a * (1 - t) + b * t;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t._ease = ease;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			t._ease = ease;
			t._overshoot = overshoot;
			return t;
		}

		/// <summary>
		/// There is no time scale here, so every tween already runs on unscaled time.
		/// </summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t._onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			var start = default(Vector3);
			return DOTween.To(target, duration, () => start = target.localScale,
				t => target.localScale = new Vector3(DOTween.Lerp(start.x, endValue.x, t), DOTween.Lerp(start.y, endValue.y, t), DOTween.Lerp(start.z, endValue.z, t)));
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			var start = 0f;
			return DOTween.To(target, duration, () => start = target.localScale.x,
				t => target.localScale = new Vector3(DOTween.Lerp(start, endValue, t), target.localScale.y, target.localScale.z));
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			var start = default(Color);
			return DOTween.To(target, duration, () => start = target.color,
				t => target.color = new Color(DOTween.Lerp(start.r, endValue.r, t), DOTween.Lerp(start.g, endValue.g, t), DOTween.Lerp(start.b, endValue.b, t), DOTween.Lerp(start.a, endValue.a, t)));
		}
	}
}
