/*
 * Fills one news entry's title, content and date, and for a non-empty link stores it and shows a
 * button whose LinkClicked opens that URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillNewsItem : MonoBehaviour
{
    public Text titleTxt;
    public Text contentTxt;
    public Text dateTxt;
    public GameObject linkButton;
    string saveURL;

    void Start()
    {
    }

    public void Init(string title, string content, string date,string link)
    {
        titleTxt.text = title;
        contentTxt.text = content;
        dateTxt.text = date;
        // The button is only switched on here, so an empty link leaves it as it was.
        if (link != string.Empty)
        {
            saveURL = link;
            linkButton.SetActive(true);
        }
    }

    public void LinkClicked()
    {
        Application.OpenURL(saveURL);
    }
}
