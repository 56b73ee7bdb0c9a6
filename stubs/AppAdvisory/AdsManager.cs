// Stand-in for AppAdvisory.Ads (ads mediation): a rewarded video is ready and, on the next frame, reports it was watched
// to the end, unless a test set AdsManager.instance.Ready = false or Skipped = true. Cleared on Host.Resetting.
using System;
using UnityEngine;

namespace AppAdvisory.Ads
{
    public class Singleton<T> where T : class, new()
    {
        private static T s_Instance;

        static Singleton()
        {
            Host.Resetting += () => s_Instance = null;
        }

        /// <summary>Created on first use.</summary>
        public static T instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new T();
                return s_Instance;
            }
        }
    }

    public class AdsManager : Singleton<AdsManager>
    {
        /// <summary>Whether a rewarded video is loaded (test switch).</summary>
        public bool Ready = true;
        /// <summary>Whether the viewer closes the video before the end (test switch).</summary>
        public bool Skipped;

        public bool IsReadyRewardedVideo()
        {
            return Ready;
        }

        /// <summary>Plays the video and calls back on the next frame, when it has played: true when it was ready and watched to the end.</summary>
        public void ShowRewardedVideo(Action<bool> onComplete)
        {
            bool watched = Ready && !Skipped;
            if (onComplete != null)
                Host.NextFrame(() => onComplete(watched));
        }
    }
}
