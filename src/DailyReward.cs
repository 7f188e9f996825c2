/*
 * Switches one day's reward tile among three looks: claimable with an active CLAIM button, claimed
 * with a disabled CLAIMED button and getobj shown, or unclaimed with only the day label visible.
 * canget is true only after ShowClaimButton, and each of the other two display methods clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour {

    [HideInInspector]
    public bool canget = false;
    public Button claimButton;
    public Text rewardAmount;
    public Text dayNum;
    public int day;
    void Awake()
    {
        
    }
    public GameObject getobj;
    // Use this for initialization
    void Start () {

       

        // Labels the tile from the day field once at start, e.g. day 3 shows "DAY 3".
        SetDayNum(day);

    }
    public void SetDayNum(int dn) {
        dayNum.text = "DAY " + dn;
    }
    public void ShowClaimButton() {
        canget = true;
        claimButton.gameObject.SetActive(true);
        Button _button = claimButton.GetComponent<Button>();
        _button.interactable = true;
        _button.gameObject.SetActive(true);
        
        // The button needs a child named claim.value that holds a Text, or this lookup fails.
        Text bt = _button.transform.Find("claim.value").GetComponent<Text>();
        
        bt.text = "CLAIM";
        dayNum.gameObject.SetActive(false);
        getobj.SetActive(false);
    }
    internal void ShowAsClaimed()
    {
        
        canget = false;
        Button _button = claimButton.GetComponent<Button>();
        _button.interactable = false;
        _button.gameObject.SetActive(true);
        Text bt = _button.transform.Find("claim.value").GetComponent<Text>();
        bt.text = "CLAIMED";
        getobj.SetActive(true);
        
        dayNum.gameObject.SetActive(false);
    }
    
    internal void ShowAsUnClaimed()
    {
        canget = false;
        dayNum.gameObject.SetActive(true);
        claimButton.gameObject.SetActive(false);
        getobj.SetActive(false);
    }
}
