// Stand-in for the SDK's ads: no ad is ready unless a test's own call makes one ready and says
// how it ends. Interstitials go through the location manager (LocationClosedSignal when shown and
// closed); rewarded ads through IRewardedAds and the rewarded signals.
using strange.extensions.signal.impl;

namespace TabTale.Publishing
{
    public interface IRewardedAds
    {
        bool IsAdReady();
    }
}

namespace TabTale
{
    using TabTale.Publishing;

    public enum ApplicationLocation
    {
        Interstitial,
        SceneTransitions
    }

    public class LocationResult
    {
        public ApplicationLocation location;
    }

    public class LocationClosedSignal : Signal<LocationResult> { }

    public class RequestInterstitialSignal : Signal { }

    public interface ILocationManager
    {
        bool IsReady(ApplicationLocation location);
        void Show(ApplicationLocation location);
    }

    public class LocationManager : ILocationManager
    {
        bool m_Ready;

        [Inject] public LocationClosedSignal locationClosedSignal { get; set; }

        public int Shown { get; private set; }

        /// <summary>For a test's own call only: an ad is ready at every location.</summary>
        public void MakeReady() { m_Ready = true; }

        public bool IsReady(ApplicationLocation location) { return m_Ready; }

        /// <summary>The ad plays and is closed; it is used up.</summary>
        public void Show(ApplicationLocation location)
        {
            if (!m_Ready) return;
            m_Ready = false;
            Shown++;
            locationClosedSignal.Dispatch(new LocationResult { location = location });
        }
    }

    public class RewardedAdReadySignal : Signal<bool> { }

    public class RewardedAds : IRewardedAds
    {
        bool m_Ready;

        public bool IsAdReady() { return m_Ready; }
    }
}
