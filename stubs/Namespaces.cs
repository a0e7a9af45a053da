// Stand-in for namespaces of outside packages that src/ imports but takes nothing from; each holds an empty placeholder type.
namespace DalveVan
{
    internal class NamespacePlaceholder { }
}

namespace SaveGameFree.Example
{
    internal class NamespacePlaceholder { }
}

namespace SaveGameFree.Types
{
    internal class NamespacePlaceholder { }
}

namespace RAIN.Serialization
{
    internal class NamespacePlaceholder { }
}
