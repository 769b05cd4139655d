using System;
using UnityEngine;

/// <summary>
/// A popup with a title, a message and one or two buttons. OnComplete tells the player's answer:
/// true for the first button, false for the second.
/// </summary>
public class Dialog : MonoBehaviour
{
    public event Action<bool> OnComplete = delegate { };

    public string title;
    public string message;
    public string yes;
    public string no;

    public static Dialog Create(string title, string message, string yes = "OK", string no = "")
    {
        Dialog dialog = new GameObject("Dialog").AddComponent<Dialog>();
        dialog.title = title;
        dialog.message = message;
        dialog.yes = yes;
        dialog.no = no;
        Debug.Log("Dialog: " + title + " - " + message);
        return dialog;
    }

    public void OnClickYes()
    {
        close(true);
    }

    public void OnClickNo()
    {
        close(false);
    }

    private void close(bool result)
    {
        gameObject.SetActive(false);
        OnComplete(result);
    }
}
