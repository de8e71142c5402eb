/*
 * Lets list rows hide their content while far outside the enclosing ScrollRect. UpdateScrollRect
 * must run first to find that ScrollRect and the row's first child. While enabled, a coroutine
 * checks visibility every 0.1 real seconds and toggles only that first child. Disabling stops the
 * check, and ClearDisposables also clears update jobs.
 */
using UnityEngine;
using Melsatra;
using QUARENEX.Business;
using UnityEngine.UI;
using Tayx.Graphy;
using PSM;
using System.Collections;

namespace QUARENEX.Views
{
	public class BaseElementView : BaseUIView
	{
		private ScrollRect _scrollRect;
		private RectTransform _selfRectTransform;
		private RectTransform _scrollRectTransform;
		private GameObject _firstChild;
		private bool _shouldShow = false;

		public void UpdateScrollRect()
		{
			if (_scrollRect == null)
			{
				_selfRectTransform = GetComponent<RectTransform>();
				// The ScrollRect is searched for two levels up, then three. If neither has one,
				// the fields stay null and the coroutine never toggles anything.
				_scrollRect = gameObject.transform.parent.parent.GetComponent<ScrollRect>();
				if (_scrollRect == null)
				{
					_scrollRect = gameObject.transform.parent.parent.parent.GetComponent<ScrollRect>();
				}
				if (_scrollRect != null)
				{
					_scrollRectTransform = _scrollRect.GetComponent<RectTransform>();
					// The first child is what gets toggled, so a row needs at least one child.
					_firstChild = transform.GetChild(0).gameObject;
				}
			}
		}


		public void OnEnable()
		{
			StartCoroutine(UpdateShowElement());
		}

		public void OnDisable()
		{
			StopAllCoroutines();
		}

		IEnumerator UpdateShowElement()
		{
			while (true)
			{
				if (_scrollRect != null && _firstChild != null)
				{
					// The row counts as shown when its vertical offset from the scroll rect's
					// pivot is smaller than the viewport height. For example, with a height of
					// 800, a row at y -900 is hidden.
					_shouldShow = (Mathf.Abs(_scrollRect.transform.InverseTransformPoint(_selfRectTransform.position).y) < _scrollRectTransform.rect.height);
					if (_shouldShow != _firstChild.activeSelf)
						_firstChild.SetActive(_shouldShow);
				}

				// Realtime waits keep polling even when time scale is zero.
				yield return new WaitForSecondsRealtime(0.1f);
			}
		}

		public override void ClearDisposables()
		{
			UpdateManager.ClearUpdateJob(gameObject);

			foreach (var x in _disposables)
			{
				x.Dispose();
			}
			_disposables.Clear();
		}
	}
}
