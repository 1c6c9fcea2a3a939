// Stand-ins for SDK namespaces that the game names only in a using.
namespace TabTale.Plugins
{
    /// <summary>Named in a using only.</summary>
    public class PluginsNamespace { }
}

namespace TabTale.Plugins.IAP
{
    /// <summary>Named in a using only.</summary>
    public class IAPNamespace { }
}

namespace TabTale.Plugins.MoPub
{
    /// <summary>Named in a using only.</summary>
    public class MoPubNamespace { }
}

namespace TabTale.Plugins.TPDB
{
    /// <summary>Named in a using only.</summary>
    public class TPDBNamespace { }
}

namespace TabTale.Plugins.Ads
{
    /// <summary>Named in a using only.</summary>
    public class AdsNamespace { }
}

namespace TabTale.Plugins.Ads.Banners
{
    /// <summary>Named in a using only.</summary>
    public class BannersNamespace { }
}

namespace TabTale.Services
{
    /// <summary>Named in a using only.</summary>
    public class ServicesNamespace { }
}

namespace TabTale.Foundation
{
    /// <summary>Named in a using only.</summary>
    public class FoundationNamespace { }
}
