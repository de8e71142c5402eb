// Stand-in for Pixio's service container: resolves from the same registry as Melsatra.SC.
namespace Pixio
{
	public static class SC
	{
		public static bool TryResolve<T>(out T instance)
		{
			return Melsatra.SC.TryResolve(out instance);
		}
	}
}
