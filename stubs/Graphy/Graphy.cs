// Stand-in for Graphy (Tayx.Graphy): only the namespace, which the views import.
namespace Tayx.Graphy
{
}
