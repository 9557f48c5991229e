// Stand-in for Syncfusion.Blazor (the package is not served here).
// The app imports these namespaces (in NakliyeAyar and Register) without naming anything from
// them; each holds only an internal placeholder type so that the namespace exists.
namespace Syncfusion.Blazor.Notifications
{
    internal static class NamespacePlaceholder { }
}

namespace Syncfusion.Blazor.Popups
{
    internal static class NamespacePlaceholder { }
}

namespace Syncfusion.Blazor.SplitButtons
{
    internal static class NamespacePlaceholder { }
}

namespace Syncfusion.Licensing
{
    internal static class NamespacePlaceholder { }
}
