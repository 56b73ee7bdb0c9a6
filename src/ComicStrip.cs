/*
 * Plays a comic strip. Setup makes one clone of the hidden panel template for each panel entry.
 * Each call to Next then runs a transition coroutine: it fades to the strip's colour, swaps to the
 * next panel, fades back, and starts that panel's text. Next is ignored while a transition is
 * running. After the last panel the strip's GameObject is destroyed and the configured finish
 * action runs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComicStrip : MonoBehaviour
{
    private ComicStripData _comicStripData;

    [SerializeField]
    private ComicPanel _panelTemplate;

    [SerializeField]
    private Image _transitionEffect;

    [SerializeField]
    private TextMeshProUGUI _text;

    private CanvasGroup _textCanvas;

    private List<ComicPanel> _panels = new List<ComicPanel>();
    /// <summary>
    /// A value of -1 means no panel is shown yet. The Next call at the end of Setup moves to panel
    /// 0.
    /// </summary>
    private int _currentPanel = -1;
    private bool _transitioning;

    public void Setup(ComicStripData comic)
    {
        _comicStripData = comic;
        var container = _panelTemplate.transform.parent;
        // Clones are made from the inactive template, so they also start inactive. The transition
        // turns them on one at a time.
        _panelTemplate.gameObject.SetActive(false);
        for (int i = 0; i < _comicStripData.StripInfo.Panels.Length; i++)
        {
            var panel = Instantiate<ComicPanel>(_panelTemplate, container);
            panel.Setup(this, _comicStripData.StripInfo.Panels[i]);
            _panels.Add(panel);
        }

        _transitionEffect.color = _comicStripData.StripInfo.TransitionColor;
        
        _textCanvas = _text.GetComponent<CanvasGroup>();
        SetText(string.Empty);

        Next();
    }

    public void SetText(string text)
    {
        _text.text = text;
    }

    public void Next()
    {
        if (_transitioning)
            return;

        StartCoroutine(transition());
    }

    private IEnumerator transition()
    {
        _transitioning = true;
        SetText(string.Empty);

        _transitionEffect.gameObject.SetActive(true);
        var transitionColor = _transitionEffect.color;
        while (transitionColor.a < 1)
        {
            // Alpha rises by deltaTime × TransitionSpeed × 2 each frame. At speed 1 each direction
            // of the fade takes about half a second.
            transitionColor.a += Time.deltaTime * _comicStripData.StripInfo.TransitionSpeed * 2;
            _transitionEffect.color = transitionColor;
            yield return null;
        }

        if (_currentPanel > -1)
        {
            _panels[_currentPanel].gameObject.SetActive(false);
        }

        _currentPanel++;
        if (_currentPanel >= _panels.Count)
        {
            // Destroy takes effect at the end of the frame, so Finish still runs here. The
            // coroutine stops together with the destroyed object.
            Destroy(this.gameObject);
            Finish();
        }
        else
        {
            _panels[_currentPanel].gameObject.SetActive(true);
        }

        while (transitionColor.a > 0)
        {
            transitionColor.a -= Time.deltaTime * _comicStripData.StripInfo.TransitionSpeed * 2;
            _transitionEffect.color = transitionColor;
            yield return null;
        }
        _transitionEffect.gameObject.SetActive(false);
        _transitioning = false;
        _panels[_currentPanel].Begin();
    }

    /// <summary>
    /// A finishAction of None matches no case and does nothing.
    /// </summary>
    private void Finish()
    {
        switch (_comicStripData.StripInfo.FinishAction)
        {
            case ComicStripData.finishAction.GoLastLevel:
                MapManager.Instance.MoveToLastLevel();
                break;
            case ComicStripData.finishAction.BackToMap:
                GameManager.Instance.HaltBackToMap(false);
                break;
        }
    }
}
