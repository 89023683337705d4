// Stand-in for the Appodeal ads service: no ad is ever loaded, so nothing is shown. Only a test's
// own call to LoadForTest loads one; showing a loaded rewarded video reports it shown, finished
// and closed to the registered listener.
namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        const int rewarded_video = 128;
        static int loaded;
        static IRewardedVideoAdListener listener;

        static Appodeal()
        {
            UnityEngine.Engine.onReset += () =>
            {
                loaded = 0;
                listener = null;
            };
        }

        public static void initialize(string appKey, int adTypes) { }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => Appodeal.listener = listener;
        public static bool isLoaded(int adTypes) => (loaded & adTypes) != 0;

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes)) return false;
            loaded &= ~adTypes;
            if ((adTypes & rewarded_video) != 0 && listener != null)
            {
                listener.onRewardedVideoShown();
                listener.onRewardedVideoFinished(1, "reward");
                listener.onRewardedVideoClosed();
            }
            return true;
        }

        // Test-only: the host never calls it.
        public static void LoadForTest(int adTypes)
        {
            loaded |= adTypes;
            if ((adTypes & rewarded_video) != 0) listener?.onRewardedVideoLoaded();
        }
    }
}
