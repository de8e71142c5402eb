// Stand-in for Modern UI Pack (Michsky.UI.ModernUIPack): only the namespace, which the views import.
namespace Michsky.UI.ModernUIPack
{
}
