// Stand-in for SkinnedEffects: only the namespace, which the views import.
namespace SkinnedEffects
{
}
