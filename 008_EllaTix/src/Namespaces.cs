// Namespaces the code names only in `using` lines. C# knows a namespace only through a type in it,
// so each holds one small internal placeholder type and nothing else.

namespace EllaTix.Interfaces
{
    /// <summary>Placeholder: keeps the namespace EllaTix.Interfaces in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace BaseApplication
{
    /// <summary>Placeholder: keeps the namespace BaseApplication in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace BaseApplication.GenericIO
{
    /// <summary>Placeholder: keeps the namespace BaseApplication.GenericIO in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace BaseApplication.Configuration
{
    /// <summary>Placeholder: keeps the namespace BaseApplication.Configuration in existence.</summary>
    internal static class NamespacePlaceholder { }
}
