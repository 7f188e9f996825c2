/*
 * Pairs an integer Prize with a Text reference; serializable so it can sit in another component's
 * fields.
 */
using UnityEngine.UI;

[System.Serializable]
public class ShopItem
{
	public int Prize;
	public Text PrizeLabel;
}
