/*
 * Once at Start, replaces the text of a legacy Text or TextMeshPro component on the same object
 * with the localized string for key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplaceKey : MonoBehaviour
{
    public string key;

    // Start is called before the first frame update
    void Start()
    {
        if(GetComponent<Text>() != null)
        {
            GetComponent<Text>().text = Loca.GetString(key);
        }
        if (GetComponent<TMPro.TextMeshProUGUI>() != null)
        {
            GetComponent<TMPro.TextMeshProUGUI>().text = Loca.GetString(key);
        }
    }
}
