/*
 * Shows and hides a linked detail view on request.
 */
using UnityEngine;

public class ShowCard : MonoBehaviour
{
    public GameObject detailView;

    public void ShowDetail()
    {
        detailView.SetActive(true);
    }

    public void HideDetail()
    {
        detailView.SetActive(false);
    }
}
