/*
 * Builds the main menu scene in code. Three local helpers create UI objects: Panel makes a
 * RectTransform object, Label adds a Text to a new panel, and Tap makes a button with a label.
 * These helpers build the dialog, header, credits, QR popup, daily reward panel, more-games panel
 * and a sound manager, and the screens are stored in each other's fields. MenuLogic comes last
 * because its handlers are needed by buttons made after it and by MenuGarageAndShop and
 * MenuCareer, which get the finished menu.
 */
using FenleMex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
	static void MenuScene()
	{
		// Every element gets a RectTransform, so the (RectTransform) casts further down hold.
		// SetParent with false keeps the local position instead of the world position. Panels made
		// with active false stay hidden until the game turns them on.
		GameObject Panel(string name, Transform parent, bool active = true)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}
		// Only the GameObject name, such as "title.value", identifies the label; its text is left
		// empty here.
		Text Label(string name, Transform parent)
		{
			return Panel(name, parent).AddComponent<Text>();
		}
		// The button object takes `name` and its child caption object takes `label`; for example,
		// Tap("Close", t, "menu.back", f) gives Close/menu.back.
		Button Tap(string name, Transform parent, string label, UnityAction action)
		{
			Button button = Panel(name, parent).AddComponent<Button>();
			Label(label, button.transform);
			button.onClick.AddListener(action);
			return button;
		}

		Dialog dialog = new GameObject("Dialog").AddComponent<Dialog>();
		dialog.DialogPanel = Panel("DialogPanel", dialog.transform).AddComponent<Image>();
		dialog.Title = Label("title.value", dialog.DialogPanel.transform);
		dialog.Message = Label("message.value", dialog.DialogPanel.transform);
		// OK and Cancel differ from Tap: the Button goes onto the label's own object instead of a
		// parent of it.
		dialog.buttonOK = Label("dialog.ok", dialog.DialogPanel.transform).gameObject.AddComponent<Button>();
		dialog.buttonOK.onClick.AddListener(dialog.OnOK);
		dialog.buttonCancel = Label("dialog.cancel", dialog.DialogPanel.transform).gameObject.AddComponent<Button>();
		dialog.buttonCancel.onClick.AddListener(dialog.OnCancel);

		// A null parent makes Canvas a root object; every screen below is its child.
		Transform canvas = Panel("Canvas", null).transform;
		GameObject mainMenu = Panel("MainMenu", canvas);
		mainMenu.AddComponent<Animator>();
		BannerVisibilityHandler banner = mainMenu.AddComponent<BannerVisibilityHandler>();
		// The chained assignment sets show to true first, then onEnabled to the same value.
		banner.onEnabled = banner.show = true;
		Label("menu.title.main", mainMenu.transform);
		// Its btn is set only after MenuLogic exists, because that button calls menu.BackToIntro.
		ClickButtonOnBack mainBack = mainMenu.AddComponent<ClickButtonOnBack>();

		Header header = Panel("Header", canvas).AddComponent<Header>();
		header.Coins = Label("coins.value", header.transform);
		header.Coins.gameObject.AddComponent<Animator>();
		header.MainMenu = mainMenu;

		Credits credits = Panel("CreditsMenu", canvas, false).AddComponent<Credits>();
		credits.Header = header.gameObject;
		credits.scrollrect = Panel("CreditsView", credits.transform).AddComponent<ScrollRect>();
		((RectTransform)credits.scrollrect.transform).sizeDelta = new Vector2(800f, 600f);
		credits.startPosition = (RectTransform)Panel("Start", credits.scrollrect.transform).transform;
		credits.startPosition.localPosition = new Vector3(0f, 300f, 0f);
		credits.panel = Panel("Content", credits.scrollrect.transform).AddComponent<Image>();
		credits.panel.rectTransform.sizeDelta = new Vector2(800f, 900f);
		// A pivot y of 1 anchors the content by its top edge, so it extends downward from there.
		credits.panel.rectTransform.pivot = new Vector2(0.5f, 1f);
		Label("menu.title.credits", credits.panel.transform);
		credits.scrollrect.content = credits.panel.rectTransform;
		// The same Scrollbar goes into both credits.scrollbar and the ScrollRect's
		// verticalScrollbar.
		credits.scrollrect.verticalScrollbar = credits.scrollbar = Panel("Scrollbar", credits.transform).AddComponent<Scrollbar>();
		credits.gameObject.AddComponent<BannerVisibilityHandler>().onEnabled = true;

		GameObject qrPopup = Panel("QRUnlockPopup", canvas, false);
		Text qrText = Label("qr.value", qrPopup.transform);

		// The panel starts inactive, so EscapeKeyGate.OnEnable, and with it ShowRewards, runs only
		// when the panel is shown, after the tiles below exist.
		EscapeKeyGate daily = Panel("DailyRewardPanel", canvas, false).AddComponent<EscapeKeyGate>();
		daily.panelDR = daily.gameObject;
		Label("menu.title.daily", daily.transform);
		daily.gameObject.AddComponent<ConfirmPopup>();
		daily.gameObject.AddComponent<RALVENIXPopup>().mainMenuBackHandler = mainBack;
		daily.gameObject.AddComponent<ClickButtonOnBack>().btn = Tap("Close", daily.transform, "menu.back", daily.OnClose);
		// This makes seven tiles; index i gives day i + 1, so index 0 becomes "Day1" with day 1.
		// Every Claim button calls the same OnClaim, which finds the claimable tile through each
		// tile's canget flag.
		daily.rewards = new DailyReward[7];
		for (int i = 0; i < daily.rewards.Length; i++)
		{
			DailyReward tile = daily.rewards[i] = Panel("Day" + (i + 1), daily.transform).AddComponent<DailyReward>();
			tile.day = i + 1;
			tile.claimButton = Tap("Claim", tile.transform, "claim.value", daily.OnClaim);
			tile.rewardAmount = Label("reward.value", tile.transform);
			tile.dayNum = Label("day.value", tile.transform);
			tile.getobj = Panel("Claimed", tile.transform);
		}

		MoreGamesPanelController more = Panel("MoreGames", canvas).AddComponent<MoreGamesPanelController>();
		more.dataDownloader = more.gameObject.AddComponent<MoreGamesDataDownloader>();
		// Casting the root's transform is valid because Panel always adds a RectTransform.
		more.rootPanel = (RectTransform)Panel("Root", more.transform).transform;
		more.rootPanel.gameObject.AddComponent<RALVENIXPopup>().mainMenuBackHandler = mainBack;
		more.headerText = Label("header.value", more.rootPanel);
		more.scrollRectPosition = (RectTransform)Panel("ScrollRect", more.rootPanel).transform;
		more.scrollContent = (RectTransform)Panel("Content", more.scrollRectPosition).transform;
		more.scrollContentStartPosition = (RectTransform)Panel("ContentStart", more.scrollRectPosition).transform;
		more.scrollContent.gameObject.AddComponent<OverrideAnchor>();
		more.scrollContentStartPosition.gameObject.AddComponent<OverrideAnchor>();
		// The quit button's GameObject is stored, not its Button component.
		more.quitButton = Tap("Quit", more.rootPanel, "menu.back", more.Hide).gameObject;
		more.gameBox = Panel("GameBox", more.scrollContent).AddComponent<GameBox>();
		more.gameBox.gameName = Label("name.value", more.gameBox.transform);
		more.gameBox.gameDescription = Label("description.value", more.gameBox.transform);

		// PlayRandomMusicFromPool picks one of these two FMOD event paths at random.
		new GameObject("soundmanager").AddComponent<SoundManager>().musicPool = new[] { "event:/Music/Menu1", "event:/Music/Menu2" };

		MenuLogic menu = new GameObject("Menu").AddComponent<MenuLogic>();
		menu.MainMenu = mainMenu;
		menu.Header = header.gameObject;
		menu.CreditsMenu = credits.gameObject;
		menu.qrUnlockPopup = qrPopup;
		menu.qrLockedText = qrText;
		// The QR popup's OK button is made here because its handler belongs to menu.
		Tap("OK", qrPopup.transform, "dialog.ok", menu.QRUnlockPopupOK);
		menu.mainMenuBackButton = mainBack;
		mainBack.btn = Tap("Back", mainMenu.transform, "menu.back", menu.BackToIntro);
		menu.dailyReward = daily;
		// These run after every reference above has been put on menu; header.Shop is set only if
		// one of them left a shopMenu on it.
		MenuGarageAndShop(menu);
		MenuCareer(menu);
		if (menu.shopMenu != null)
			header.Shop = menu.shopMenu.GetComponent<Image>() ?? menu.shopMenu.AddComponent<Image>();
	}
}
