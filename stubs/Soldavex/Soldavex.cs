// Stand-in for Soldavex.Base (Services, Utilities): only the namespaces, which the code imports.
namespace Soldavex.Base.Services
{
}

namespace Soldavex.Base.Utilities
{
}
