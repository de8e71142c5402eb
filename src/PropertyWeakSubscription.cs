using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace QUARENEX
{
	/// <summary>
	/// Runs a handler when a source raises PropertyChanged for one property. The handler's target
	/// is held weakly, so a subscription does not keep a destroyed view alive; Dispose unsubscribes.
	/// </summary>
	public static class PropertyWeakSubscription
	{
		public static IDisposable Subscribe<TSource, TProp>(this TSource source, Expression<Func<TProp>> property, Action handler)
			where TSource : INotifyPropertyChanged
		{
			var member = (MemberExpression)property.Body;
			return new Subscription(source, member.Member.Name, handler);
		}

		class Subscription : IDisposable
		{
			readonly INotifyPropertyChanged _source;
			readonly string _propertyName;
			readonly WeakReference _target;
			readonly MethodInfo _method;
			bool _disposed;

			public Subscription(INotifyPropertyChanged source, string propertyName, Action handler)
			{
				_source = source;
				_propertyName = propertyName;
				// A static handler has no target and is called directly.
				_target = handler.Target == null ? null : new WeakReference(handler.Target);
				_method = handler.Method;
				_source.PropertyChanged += OnPropertyChanged;
			}

			void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName != _propertyName)
					return;

				if (_target == null)
				{
					_method.Invoke(null, null);
					return;
				}

				var target = _target.Target;
				if (target == null)
				{
					// The handler's owner is gone, so the subscription removes itself.
					Dispose();
					return;
				}
				_method.Invoke(target, null);
			}

			public void Dispose()
			{
				if (_disposed)
					return;
				_disposed = true;
				_source.PropertyChanged -= OnPropertyChanged;
			}
		}
	}
}
