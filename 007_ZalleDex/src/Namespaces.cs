// Namespaces the sensor setting screens name only in `using` lines (old namespaces of the shared controls and
// outside libraries whose types are no longer used). C# knows a namespace only through a type in it,
// so each holds one small internal placeholder type and nothing else.

namespace ZalleDex.Views.UserControls
{
    /// <summary>Placeholder: keeps the namespace ZalleDex.Views.UserControls in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace ZalleDex.UserControls.AdvancedEdit
{
    /// <summary>Placeholder: keeps the namespace ZalleDex.UserControls.AdvancedEdit in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace Business
{
    /// <summary>Placeholder: keeps the namespace Business in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace Token
{
    /// <summary>Placeholder: keeps the namespace Token in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace WPFDesignUserControl
{
    /// <summary>Placeholder: keeps the namespace WPFDesignUserControl in existence.</summary>
    internal static class NamespacePlaceholder { }
}

namespace DateTimePicker
{
    /// <summary>Placeholder: keeps the namespace DateTimePicker in existence.</summary>
    internal static class NamespacePlaceholder { }
}
