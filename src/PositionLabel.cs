/*
 * Fills one name-and-score row of a standings display and colours its name ribbon differently when
 * the row belongs to the player. SetValues writes both texts and then sets isPlayer, whose setter
 * does the recolouring. The player's shortened name is worked out once and kept on
 * GameLogic.Instance, so later calls reuse it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositionLabel : MonoBehaviour {

	public Text scoreLabel;
	public Text nameLabel;
	public Image[] scoreRibbonbg;
	public Image[] scoreRibbonborder;
	public Image[] nameRibbonbg;
	public Image[] nameRibbonborder;

	private Color blue = new Color (0f, 70f / 255f, 78f / 255f);
	private Color bluealpha = new Color (0f, 70f / 255f, 78f / 255f, 88f / 255f);
	private Color orange = new Color (0.988f, 0.5019f, 0.2078f);
	private Color white = new Color (1, 1, 1);
	private Color whitetext = new Color (0.9607f, 0.9098f, 0.8352f);
	private Color whitealpha = new Color (1, 1, 1, 0.7f);
	private Color none = new Color (1, 1, 1, 0.3f);

	private bool _isPlayer = false;
	/// <summary>
	/// Setting this recolours every name ribbon background and border and the name text at once, so
	/// the row looks right only after it has been assigned.
	/// </summary>
	public bool isPlayer{
		get{
			return _isPlayer;
		}
		set{
			_isPlayer = value;
						for (int i = 0; i < nameRibbonbg.Length; i++) {
								nameRibbonbg [i].color = _isPlayer ? orange : whitealpha;
						}
						for (int i = 0; i < nameRibbonborder.Length; i++) {
								nameRibbonborder [i].color = _isPlayer ? blue : bluealpha;
						}
						nameLabel.color = _isPlayer ? whitetext : blue;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// For the player's row the given name is replaced by the cached short form; a difficulty above
	/// -1 is appended, so "Bot" with 2 shows "Bot / 2".
	/// </summary>
	public void SetValues(string name, string score, bool player, int difficulty = -1)
	{
		if (player) {
			// The short name is built only while the cache is empty, so a later change of name
			// does not reach it.
			if(GameLogic.Instance.playerNameShorter.Length == 0)
			{
				// Names longer than five characters are cut, so "Alexander" shows as "Alexa...";
				// the default "Player" is kept whole.
				if(name.Length > 5 && !name.Equals("Player")){
					GameLogic.Instance.playerNameShorter = name.Substring(0, 5) + "...";
				}
				else{
					GameLogic.Instance.playerNameShorter = name;
				}
			}
			name = GameLogic.Instance.playerNameShorter;
		}
		nameLabel.text = name;
		scoreLabel.text = score;
		isPlayer = player;
		
		if (difficulty > -1)
			nameLabel.text += " / " + difficulty;
	}
}
