/*
 * Tracks a row of page dots for a paged view in two ways. The ScrollSnap page-change event lights
 * the dot whose index equals the zero-based page it reports. NextPage and PrevPage step a
 * one-based currentPage, and Refresh then shows only that page, its dot, and the navigation
 * buttons that still lead somewhere. pageDots needs at least as many entries as pages, and each
 * dot's highlight is its child named P1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Paginate : MonoBehaviour
{
    public Image[] pageDots;
    public GameObject[] pages;

    public Color activeColor;
    public Color inactiveColor;

    public GameObject nextButton;
    public GameObject prevButton;

    private int currentPage = 1;

    public ScrollSnap scrollSnap;

    void Start()
    {}


    void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so a disabled pager stops reacting
        // and re-enabling does not add a second handler.
        scrollSnap.onPageChange += Ss_onPageChange;
       
    }
    void OnDisable()
    {
        scrollSnap.onPageChange -= Ss_onPageChange;
    }

    private void Ss_onPageChange(int page)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            if (page == i)
            {
                pageDots[i].transform.Find("P1").gameObject.SetActive(true);
            }
            else
            {
                pageDots[i].transform.Find("P1").gameObject.SetActive(false);
            }
        }
    }

    void Refresh()
    {
        // With 3 pages, currentPage 3 hides Next and currentPage 1 hides Prev.
        nextButton.SetActive(currentPage != pages.Length);
        prevButton.SetActive(currentPage != 1);

        for (int i = 0; i < pages.Length; i++)
        {
            // currentPage is one-based, so page 2 maps to array index 1.
            if (currentPage - 1 == i)
            {
                pageDots[i].transform.Find("P1").gameObject.SetActive(true);
                pages[i].SetActive(true);
            }
            else
            {
                pageDots[i].transform.Find("P1").gameObject.SetActive(false);
                pages[i].SetActive(false);
                Debug.Log("P: " + i);
            }
        }
    }

    public void NextPage()
    {
        currentPage++;
        // Keeps currentPage from running past the page count.
        currentPage = Mathf.Clamp(currentPage, 0, pages.Length);

        Refresh();
    }

    public void PrevPage()
    {
        currentPage--;
        currentPage = Mathf.Clamp(currentPage, 0, pages.Length);

        Refresh();
    }
}
