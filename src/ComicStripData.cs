/*
 * An asset that describes a comic strip. It holds a resource reference plus StripData, which
 * carries the ordered panels (each an image and its text blocks), the fade speed and colour, and
 * the action to take after the last panel. ComicStrip and ComicPanel read these values through
 * read-only properties.
 */
using System;
using UnityEngine;

public class ComicStripData : ScriptableObject
{
    /// <summary>
    /// ComicStrip.Finish acts on GoLastLevel and BackToMap. None leaves nothing further to do.
    /// </summary>
    public enum finishAction
    {
        None,
        GoLastLevel,
        BackToMap
    }

    [Serializable]
    public class StripData
    {
        [Serializable]
        public class PanelData
        {
            [SerializeField]
            private Sprite _image;

            /// <summary>
            /// Shown one at a time, in order. An empty array shows no text, and the panel waits for
            /// the strip's Next.
            /// </summary>
            [SerializeField]
            [TextArea]
            private string[] _textBlocks;

            public Sprite Image
            {
                get
                {
                    return _image;
                }
            }

            public string[] TextBlocks
            {
                get
                {
                    return _textBlocks;
                }
            }
        }

        [SerializeField]
        private finishAction _finishAction;

        [SerializeField]
        private PanelData[] _panels;

        /// <summary>
        /// Scales the fade rate in ComicStrip. It must be positive for the fade loops to end.
        /// </summary>
        [SerializeField]
        private float _transitionSpeed = 1;

        /// <summary>
        /// ComicStrip copies this colour onto the overlay in Setup. Its alpha is the starting point
        /// of the first fade-in.
        /// </summary>
        [SerializeField]
        private Color _transitionColor = Color.black;

        public float TransitionSpeed
        {
            get
            {
                return _transitionSpeed;
            }
        }

        public Color TransitionColor
        {
            get
            {
                return _transitionColor;
            }
        }

        public PanelData[] Panels
        {
            get
            {
                return _panels;
            }
        }

        public finishAction FinishAction
        {
            get
            {
                return _finishAction;
            }
        }
    }

    [SerializeField]
    private ResourceAsset _strip;

    [SerializeField]
    private StripData _stripInfo;

    public ResourceAsset Strip
    {
        get
        {
            return _strip;
        }
    }

    public StripData StripInfo
    {
        get
        {
            return _stripInfo;
        }
    }
}
