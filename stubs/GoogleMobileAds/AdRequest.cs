// Stand-in for the Google Mobile Ads SDK's AdRequest and its Builder: a request carries nothing.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
