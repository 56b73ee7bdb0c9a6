/*
 * One panel of a comic strip. It shows its image, passes each text block in turn to the owning
 * ComicStrip, and asks the strip to advance once the last block has been passed. Setup must run
 * before Begin or Next.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicPanel : MonoBehaviour
{
    private ComicStrip _strip;

    [SerializeField]
    private Image _panelImage;

    private ComicStripData.StripData.PanelData _panelData;
    private int _currentTextBlock;

    public void Setup(ComicStrip strip, ComicStripData.StripData.PanelData panelData)
    {
        _strip = strip;
        _panelData = panelData;

        _panelImage.sprite = _panelData.Image;
    }

    public void Begin()
    {
        if (_panelData.TextBlocks.Length > 0)
        {
            _strip.SetText(_panelData.TextBlocks[_currentTextBlock]);
        }
    }

    public void Next()
    {
        _currentTextBlock++;
        if (_currentTextBlock >= _panelData.TextBlocks.Length)
        {
            _strip.Next();
        }
        else
        {
            _strip.SetText(_panelData.TextBlocks[_currentTextBlock]);
        }
    }
}
