// Stand-in for PSM: only the namespace, which the views import.
namespace PSM
{
}
