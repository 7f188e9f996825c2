/*
 * Fills one row of a results list with name, score, car, position, a background sprite and a star
 * count. SetValues is the entry point. For the player's row it stores a shortened name in
 * GameLogic.Instance.playerNameShort the first time and shows "You" instead of the name. Awake
 * takes this object's Image, and the isPlayer setter later swaps that Image's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsPositionLabel : MonoBehaviour {

	public Text 	PositionLabel;
	public Text 	scoreLabel;
	public Text 	nameLabel;
	public Text 	carLabel;
	public Image[]  stars;
	public Image[]  scoreRibbonbg;
	public Image[]  scoreRibbonborder;
	public Image[]  nameRibbonbg;
	public Image[]  nameRibbonborder;
	public Sprite playerSprite;
	public Sprite npcSprite;
	public Image myIMG;
	private bool _isPlayer;

	private Color blue     	  	 = new Color (0.0f/255.0f, 	70.0f/255.0f, 	78.0f/255.0f);
	private Color bluealpha   	 = new Color (0.0f/255.0f, 	70.0f/255.0f, 	78.0f/255.0f, 88.0f/255.0f);
	private Color orange 	  	 = new Color (252.0f/255.0f, 128.0f/255.0f, 53.0f/255.0f);
	private Color white 	  	 = new Color (255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f);
	private Color whitetext 	 = new Color (245.0f/255.0f, 232.0f/255.0f, 213.0f/255.0f);
	private Color whitealpha	 = new Color (255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f, 0.7f);
	private Color none       	 = new Color (255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f, 0.3f);

	public bool isPlayer {
		get {
			return _isPlayer;
		}
		set {
			_isPlayer = value;

			// Setting the property also updates the visuals: the player gets playerSprite and
			// everyone else gets npcSprite.
			if(_isPlayer){
				myIMG.sprite   = playerSprite;
			} else {
				myIMG.sprite   = npcSprite;

				foreach (Image i in stars){
				}
			}
		}
	}

	void Awake()
	{
		// This replaces any Image assigned in the inspector, so the sprite swap always targets
		// this object's own Image.
		myIMG     = GetComponent<Image>();
	}

	public void SetValues(string name, string score, string carname, string position, int star, bool player, bool career)
	{
		if (player) {
			// Only the first player row sets the short name. A name longer than 10 characters
			// keeps its first 10 characters plus "...", so a 14-character name becomes 13
			// characters.
			if(GameLogic.Instance.playerNameShort.Length == 0){

				if(name.Length > 10) {
					GameLogic.Instance.playerNameShort = name.Substring(0,10) + "...";
				} else {
					GameLogic.Instance.playerNameShort = name;
				}
			}
			name = "You";
		}

		nameLabel.text = name;
		scoreLabel.text = score;
		// This runs the isPlayer setter, which depends on myIMG, so Awake must have run first.
		isPlayer = player;
		carLabel.text = carname;
		this.PositionLabel.text = position;

		// Shows the first star images and hides the rest. With star = 2 and five images, indices 0
		// and 1 stay active and 2 to 4 are hidden. A star of 0 or below hides all of them, and a
		// star above the image count shows all of them.
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(true);
			if (star == 0) {
				stars[i].gameObject.SetActive(false);
				continue;

			} else {
				
				if (i < star) {
					continue;
				}
				stars [i].gameObject.SetActive (false);
			}
		}
	}
}
