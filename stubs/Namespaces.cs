// Stand-in for outside libraries whose namespaces src imports with `using` but whose types it never uses.
// C# only accepts `using X;` for a namespace that contains a type, so each namespace below holds one
// internal static class, NamespaceAnchor, that nothing uses; being internal, it adds no API to src.

namespace Zalvitia.Common
{
    internal static class NamespaceAnchor { }
}

namespace Deltation
{
    internal static class NamespaceAnchor { }
}

namespace Quarrymen
{
    internal static class NamespaceAnchor { }
}

namespace Frontiers
{
    internal static class NamespaceAnchor { }
}

namespace Tactile
{
    internal static class NamespaceAnchor { }
}

namespace Tacticsoft
{
    internal static class NamespaceAnchor { }
}

namespace ClassTemplates
{
    internal static class NamespaceAnchor { }
}

namespace QL_Scripts.Ninject
{
    internal static class NamespaceAnchor { }
}

namespace Raygun4Unity
{
    internal static class NamespaceAnchor { }
}

namespace I2.Loc
{
    internal static class NamespaceAnchor { }
}

namespace SmartLocalization
{
    internal static class NamespaceAnchor { }
}

namespace SimpleJSON
{
    internal static class NamespaceAnchor { }
}

namespace Boomlagoon.JSON
{
    internal static class NamespaceAnchor { }
}

namespace DigitalOpus.MB.Core
{
    internal static class NamespaceAnchor { }
}

namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceAnchor { }
}

namespace UnityEngine.Purchasing
{
    internal static class NamespaceAnchor { }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceAnchor { }
}
