// Stand-in for UnityEngine.Advertisements (Unity Ads): initialization only; rewarded videos go through AppAdvisory.Ads.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static Advertisement()
        {
            Host.Resetting += () => isInitialized = false;
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }
    }
}
