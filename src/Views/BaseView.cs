/*
 * Base for all views. It gives lazily fetched access to UserService, ViewManager, SoundManager and
 * UpdateManager, and keeps a list of disposables. Dispose clears this object's update jobs and
 * disposes every item in the list, and OnDestroy calls it automatically. Subclasses add
 * subscriptions through AddDisposable so that Close or destroy releases them.
 */
using QUARENEX.Managers;
using Melsatra;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUARENEX.Views
{
	public abstract class BaseView : MonoBehaviour, IDisposable
	{
		private Services.UserService _UserService;
		public Services.UserService UserService
		{
			get
			{
				// The value is cached after it resolves to non-null; while the field is null,
				// every access calls TryResolve again.
				if (_UserService == null)
				{
					SC.TryResolve<Services.UserService>(out _UserService);
					
				}
				return _UserService;
			}
		}

		private ViewManager _ViewManager;
		public ViewManager ViewManager
		{
			get
			{
				if (_ViewManager == null)
				{
					SC.TryResolve<ViewManager>(out _ViewManager);
				}
				return _ViewManager;
			}
		}

		private SoundManager _SoundManager;
		public SoundManager SoundManager
		{
			get
			{
				if (_SoundManager == null)
				{
					SC.TryResolve<SoundManager>(out _SoundManager);
				}
				return _SoundManager;
			}
		}

		private UpdateManager _UpdateManager;
		public UpdateManager UpdateManager
		{
			get
			{
				if (_UpdateManager == null)
				{
					SC.TryResolve<UpdateManager>(out _UpdateManager);
				}
				return _UpdateManager;
			}
		}

		protected List<IDisposable> _disposables = new List<IDisposable>();

		public void InvokeCommitDatabase()
		{
			// Invoke looks the method up by name, so renaming CommitDatabase breaks this call.
			// Each call schedules its own commit.
			Invoke("CommitDatabase", 0.1f); //avoid SQL error when too many write operation nearly at the same time
		}

		void CommitDatabase()
		{
			UserService.CommitDatabase();
		}

		protected void AddDisposable(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		protected void RemoveDisposable(IDisposable disposable)
		{
			// The item is disposed before removal, so callers must not dispose it again
			// themselves.
			disposable.Dispose();
			_disposables.Remove(disposable);
		}

		public virtual void ClearDisposables()
		{
			foreach (var x in _disposables)
			{
				x.Dispose();
			}
			_disposables.Clear();
		}

		void OnDestroy()
		{
			Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The null check covers the case where UpdateManager has not been fetched.
				if(UpdateManager != null) { UpdateManager.ClearUpdateJob(gameObject); }
				foreach (var x in _disposables)
				{
					x.Dispose();
				}
				_disposables.Clear();
			}
		}
	}
}
