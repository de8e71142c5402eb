// Stand-in for Melsatra's service container: one registry of services keyed by type (Pixio.SC uses it too).
using System;
using System.Collections.Generic;

namespace Melsatra
{
	public static class SC
	{
		static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		/// <summary>
		/// Registers the instance under T, replacing any instance registered under T before.
		/// </summary>
		public static void Register<T>(T instance)
		{
			_services[typeof(T)] = instance;
		}

		/// <summary>
		/// Throws when nothing is registered under T.
		/// </summary>
		public static T Resolve<T>()
		{
			object instance;
			if (!_services.TryGetValue(typeof(T), out instance))
				throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
			return (T)instance;
		}

		/// <summary>
		/// Leaves instance at its default and returns false when nothing is registered under T.
		/// </summary>
		public static bool TryResolve<T>(out T instance)
		{
			object found;
			if (_services.TryGetValue(typeof(T), out found))
			{
				instance = (T)found;
				return true;
			}
			instance = default(T);
			return false;
		}

		/// <summary>
		/// Drops every registration, for a new start.
		/// </summary>
		public static void Clear()
		{
			_services.Clear();
		}
	}
}
