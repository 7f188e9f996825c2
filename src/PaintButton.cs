/*
 * One paint swatch in a shop list. setPaint loads the swatch sprite from Resources, writes the
 * price, and marks the swatch unlocked when its path is in PlayerProfile.UnlockedContent or its
 * price is 0. Painted stores its flag and shows or hides the equipped marker to match.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PaintButton : MonoBehaviour
{
    public Image paint;
    public Image equipped;
    public Image unavailable;

    public Text priceLabel;

    private bool painted;

    public bool Painted
    {
        get
        {
            return painted;
        }

        set
        {
            painted = value;
            equipped.gameObject.SetActive(painted);
        }
    }

    public bool locked = false;

    public bool Locked
    {
        get
        {
            return locked;
        }

        set
        {
            locked = value;
            unavailable.gameObject.SetActive(false);
            priceLabel.gameObject.SetActive(false);
        }
    }

    public void setPaint(string path, int price)
    {
        paint.sprite = Resources.Load<Sprite>(path);
        priceLabel.text = price.ToString();

        // Free paints count as unlocked even when they are not listed in UnlockedContent.
        if (PlayerProfile.Instance.UnlockedContent.Contains(path) || price == 0) Locked = false;
        else Locked = true;
    }
}
