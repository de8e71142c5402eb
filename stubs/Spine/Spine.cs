// Stand-in for the Spine runtime (Spine, Spine.Unity): only the namespaces, which the code imports.
namespace Spine
{
}

namespace Spine.Unity
{
}
