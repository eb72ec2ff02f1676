// Stand-in for the namespaces of the publisher's service SDKs and of the store SDK (outside code, not
// available here): the game's files import them but use nothing from them, so each holds only an
// internal placeholder, which no game file can see or clash with.
namespace ElmeMex.CompanyInfo
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace ElmeMex.Rate
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Mit_McServices
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Mit_McServices.CompanyInfo
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace MU.Goliath
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Soomla.Store
{
    internal static class NamespacePlaceholder
    {
    }
}
