/*
 * Menu top bar showing the coin balance. It caches the coins from PlayerProfile, and Update
 * rewrites the text and replays the Change animation whenever the balance differs. The Shop image
 * starts hidden; OnShop shows it and hides MainMenu. The remaining buttons forward to
 * achievements, more games and app rating.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Header : MonoBehaviour
{
    public Text Coins;
    public Image Shop;

    private Animator CoinsAnimator;
    private int coins;

    public GameObject MainMenu;

    private void Awake()
    {
        if (this.Shop)
        {
            this.Shop.gameObject.SetActive(false);
        }
        // Coins needs an Animator, because Update calls Play on it whenever the balance changes.
        CoinsAnimator = Coins.gameObject.GetComponent<Animator>();
    }

    void Start()
    {
        coins = PlayerProfile.Instance.Coins;
        Coins.text = string.Format("{0}", coins);
    }

    void Update()
    {
        if (coins != PlayerProfile.Instance.Coins)
        {
            coins = PlayerProfile.Instance.Coins;
            Coins.text = string.Format("{0}", coins);
            CoinsAnimator.Play("Change", -1, 0f);
        }
    }

    public void OnSocialButton()
    {
        SocialHelper.Instance.ShowAchievementsUI();
    }

    public void OnShop()
    {
        if (this.Shop)
        {
            this.Shop.gameObject.SetActive(true);
        }
        if (MainMenu)
        {
            MainMenu.gameObject.SetActive(false);
        }

    }

    public void OPenMoregame()
    {
        CytarenSdk.Instance.OpenMoreGame();
    }

    public void RateUs()
    {
        CytarenSdk.Instance.RateApp();
    }
}
