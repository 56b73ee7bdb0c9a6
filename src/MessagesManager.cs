using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal message box: a text and a close button, plus an optional action button (e.g. "Buy Gems").
/// A new message replaces the one shown. It sits on an active object; the box is a child panel.
/// </summary>
public class MessagesManager : MonoBehaviour
{
    private static MessagesManager _instance;
    public static MessagesManager Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private Text _messageText;
    [SerializeField]
    private Button _actionButton;
    [SerializeField]
    private Text _actionButtonText;

    private Action _onButton;

    void Awake()
    {
        _instance = this;
    }

    public void ShowMessage(string text)
    {
        ShowMessage(text, null, null);
    }

    /// <summary>
    /// Shows text with an action button labelled buttonText; pressing it closes the box and runs
    /// onButton. With no action the button is hidden.
    /// </summary>
    public void ShowMessage(string text, Action onButton, string buttonText)
    {
        _onButton = onButton;
        _messageText.text = text;
        if (_actionButton)
        {
            _actionButton.gameObject.SetActive(onButton != null);
        }
        if (_actionButtonText && onButton != null)
        {
            _actionButtonText.text = buttonText;
        }
        _panel.SetActive(true);
    }

    /// <summary>
    /// The action button.
    /// </summary>
    public void PressButton()
    {
        Action onButton = _onButton;
        Close();
        if (onButton != null)
        {
            onButton();
        }
    }

    public void Close()
    {
        _onButton = null;
        _panel.SetActive(false);
    }
}
