/*
 * Single shared modal dialog: ShowDialog fills the title, the uppercased message and the button
 * labels, picks which buttons show by style, stores the OK callback and opens the panel. OK runs
 * the callback and then closes; Cancel logs an analytics event and closes. While the panel is open
 * EscapeKeyGate.ignoreEscape is true, and both close paths clear it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour {

	public delegate void onEventOK();
	public static Dialog Instance;
	
	public Image DialogPanel;
	
	public Button buttonOK;
	public Button buttonCancel;
	public Text Title;
	public Text Message;
	
	onEventOK ProcessOk;
	

	// Use this for initialization
	void Awake () {
		
		// The first instance becomes Instance and starts hidden; any later one destroys its own
		// GameObject.
		if (Instance == null)
		{
			Instance = this;
			DialogPanel.gameObject.SetActive(false);
			EscapeKeyGate.ignoreEscape = false;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public void OnOK()
	{
		if (ProcessOk != null)
		{
			ProcessOk();
		}
		
		DialogPanel.gameObject.SetActive(false);
		EscapeKeyGate.ignoreEscape = false;
	}
	
	public void OnCancel()
	{
		RALVENIXAnalyticsHelper.LogEvent("Not Enough Coins - Popup Later",Garage.GAstr);
		DialogPanel.gameObject.SetActive(false);
		EscapeKeyGate.ignoreEscape = false;
	}
	
	public void ShowDialog(string title, string message, eDialogButton style, onEventOK onOK = null)
	{
		// A call made while the panel is already open is ignored entirely, so the first dialog's
		// text and callback stay in place.
		if (!DialogPanel.gameObject.activeInHierarchy)
		{
			Title.text = title;
			Message.text = message.ToUpper();
			Text okLabel = buttonOK.GetComponentInChildren<Text>();
			// Locale.Get is keyed by the Text object's name, not by its current text.
			okLabel.text = Locale.Get(okLabel.name);
			Text cancelLabel = buttonCancel.GetComponentInChildren<Text>();
			cancelLabel.text = Locale.Get(cancelLabel.name);

			switch (style)
			{

			    case eDialogButton.Cancel:
				    buttonOK.gameObject.SetActive(false);
				    buttonCancel.gameObject.SetActive(true);
				    break;


			    case eDialogButton.Ok:
				    buttonOK.gameObject.SetActive(true);
				    buttonCancel.gameObject.SetActive(false);
				    break;


			    // This style relabels OK as "BUY COINS" and Cancel as "LATER". The labels above are
			    // restored from the text table for every dialog.
			    case eDialogButton.Later_BuyCoins:
				    buttonOK.gameObject.SetActive(true);
				    buttonCancel.gameObject.SetActive(true);

				    Text buyText = buttonOK.GetComponentInChildren<Text>();

				    buyText.text = "Buy Coins".ToUpper();

				    Text laterText = buttonCancel.GetComponentInChildren<Text>();

				    laterText.text = "Later".ToUpper();
				    break;



			    default:
				    buttonOK.gameObject.SetActive(true);
				    buttonCancel.gameObject.SetActive(true);
				    break;
			}
			
			// Overwritten on every shown dialog, so one shown without a callback makes OK simply
			// close.
			ProcessOk = onOK;
			DialogPanel.gameObject.SetActive(true);
            EscapeKeyGate.ignoreEscape = true;
		}
	}
}
