using System;
using UnityEngine;
using UnityEngine.UI;

public class YesNoBox : MonoBehaviour {

    public Text text;
    private Action<bool> onReply;

    public void ShowTextBox(string message, Action<bool> onReply)
    {
        // Needs an Animator on this object.
        GetComponent<Animator>().SetTrigger("Open");
        text.text = message;
        // Replaces any pending callback, so only the latest caller gets an answer.
        this.onReply = onReply;
    }


    public void AnswerYes()
    {
        GetComponent<Animator>().ResetTrigger("Open");
        Action<bool> reply = onReply;
        // The callback is cleared first so a second press does not answer twice, and a reply
        // that asks again keeps its new callback.
        onReply = null;
        if (reply != null)
        {
            reply(true);
        }
    }

    public void AnswerNo()
    {
        GetComponent<Animator>().ResetTrigger("Open");
        Action<bool> reply = onReply;
        onReply = null;
        if (reply != null)
        {
            reply(false);
        }
    }
}
