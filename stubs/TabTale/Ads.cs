// Stand-in for the SDK's ads: no ad is ready unless a test's own call makes one ready and says
// how it ends. Interstitials go through the location manager (LocationClosedSignal when shown and
// closed); rewarded ads through IRewardedAds and the rewarded signals (RequestRewardedAdsSignal is
// answered by RewardedAdResultSignal).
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
        public bool success;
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
        [Inject] public RequestInterstitialSignal requestInterstitialSignal { get; set; }

        public int Shown { get; private set; }

        /// <summary>A requested interstitial plays at the scene-transitions location.</summary>
        [PostConstruct]
        public void ListenToRequests() { requestInterstitialSignal.AddListener(() => Show(ApplicationLocation.SceneTransitions)); }

        /// <summary>For a test's own call only: an ad is ready at every location.</summary>
        public void MakeReady() { m_Ready = true; }

        public bool IsReady(ApplicationLocation location) { return m_Ready; }

        /// <summary>The ad plays and is closed; it is used up.</summary>
        public void Show(ApplicationLocation location)
        {
            if (!m_Ready) return;
            m_Ready = false;
            Shown++;
            locationClosedSignal.Dispatch(new LocationResult { location = location, success = true });
        }
    }

    public class RewardedAdReadySignal : Signal<bool> { }

    public enum GameElementType
    {
        State,
        Item
    }

    /// <summary>What a rewarded ad is asked for; only its key is read back.</summary>
    public class GameElementData
    {
        public string key;

        public GameElementData(GameElementType type, string key, int amount = 0) { this.key = key; }
    }

    public class RequestRewardedAdsSignal : Signal<GameElementData> { }

    public class RewardedAdResultSignal : Signal<bool, GameElementData> { }

    public class RewardedAdClosedSignal : Signal<bool> { }

    public class RewardedAds : IRewardedAds
    {
        bool m_Ready;
        bool m_Rewarded;

        [Inject] public RequestRewardedAdsSignal requestSignal { get; set; }
        [Inject] public RewardedAdResultSignal resultSignal { get; set; }
        [Inject] public RewardedAdClosedSignal closedSignal { get; set; }
        [Inject] public RewardedAdReadySignal readySignal { get; set; }

        /// <summary>For a test's own call only: one ad is ready (announced as loaded), and it ends
        /// rewarded or not.</summary>
        public void MakeReady(bool rewarded)
        {
            m_Ready = true;
            m_Rewarded = rewarded;
            readySignal.Dispatch(true);
        }

        public bool IsAdReady() { return m_Ready; }

        [PostConstruct]
        public void ListenToRequests() { requestSignal.AddListener(Show); }

        /// <summary>The ad plays and is used up; with none ready the request ends unrewarded.</summary>
        void Show(GameElementData data)
        {
            bool shown = m_Ready;
            bool rewarded = m_Ready && m_Rewarded;
            m_Ready = false;
            resultSignal.Dispatch(rewarded, data);
            if (shown) closedSignal.Dispatch(rewarded);
        }
    }
}
