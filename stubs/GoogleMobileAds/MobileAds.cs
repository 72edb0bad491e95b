// Stand-in for the Google Mobile Ads SDK's MobileAds class: initialising does nothing.
namespace GoogleMobileAds
{
    // Placeholder: the game only has a using directive for this namespace and uses none of its types.
    internal static class NamespacePlaceholder
    {
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }
}
