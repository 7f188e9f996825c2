/*
 * Registers three test scenes under string keys in Engine.Scenes; each builder fills the current
 * scene with GameObjects and sets component fields directly. DebugMenu sets up a one-event career
 * and a canvas whose selection buttons come from enum names. SceneScripts lays out many small
 * scripts with their fields filled in, and UIExtensions does the same for UI controls. Child and
 * SelectButton are the shared helpers, and both parent without keeping world position.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;

public static partial class Scenes
{
	static partial void RegisterDebug()
	{
		Engine.Scenes["DebugMenu"] = DebugMenu;
		Engine.Scenes["SceneScripts"] = SceneScripts;
		Engine.Scenes["UIExtensions"] = UIExtensions;
	}

	static GameObject Child(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// Makes a Button named after the given string, with an Image child named "sel", and returns
	/// the Button.
	/// </summary>
	static Button SelectButton(string name, GameObject parent)
	{
		GameObject button = Child(name, parent, typeof(Button));
		Child("sel", button, typeof(Image));
		return button.GetComponent<Button>();
	}

	static void DebugMenu()
	{
		// CareerEvent fills in a Greenfields race of length 2 with no unlocks. Its three opponents
		// are then replaced with five, one for each vehicle 0 to 4, with AIDifficulty left at its
		// default.
		CareerSettings.sCareerEvent race = CareerEvent("DEBUG", GameMode.Race, CareerSettings.eMaps.Greenfields, 0, 2, null);
		race._Opponents = new[] { 0, 1, 2, 3, 4 }.Select(v => new OpponentPlayer { Vehicle = v }).ToArray();
		// The career holds only this one event.
		new GameObject("CareerSettings").AddComponent<CareerSettings>().Career = new[] { race };
		GameObject canvas = new GameObject("DebugMenu", typeof(Canvas));
		canvas.AddComponent<BannerVisibilityHandler>().onEnabled = true;
		canvas.AddComponent<BannerVisibilityHandler>().show = true;
		DebugMainMenu menu = canvas.AddComponent<DebugMainMenu>();
		menu.canvas = canvas.GetComponent<Canvas>();
		menu.playerCountLabel = Child("Drivers", canvas, typeof(Text)).GetComponent<Text>();
		GameObject template = new GameObject("MapButton", typeof(Button));
		Child("Label", template, typeof(Text));
		// The template is created in the scene and passed to Engine.Asset; the menu keeps the
		// Button of the object that Engine.Asset returns.
		menu.templateB = Engine.Asset(template).GetComponent<Button>();
		// Makes one button per enum name. Enum.GetNames lists names in order of their values, so
		// button order follows the enum. GameMode's "Undefined" gets no button.
		menu.controlButtons = Enum.GetNames(typeof(InputType)).Select(n => SelectButton(n, canvas)).ToArray();
		menu.gamemodeButtons = Enum.GetNames(typeof(GameMode)).Where(n => n != "Undefined").Select(n => SelectButton(n, canvas)).ToArray();
		new GameObject("TrackSelector").AddComponent<DebugTrackSelector>();
		// Unity throws when assigning a tag that is not defined in the project's tag list, so
		// "race1" and "race2" must exist there.
		new GameObject("Grating1", typeof(MeshRenderer)).tag = "race1";
		new GameObject("Grating2", typeof(MeshRenderer)).tag = "race2";
	}

	static void SceneScripts()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().orthographic = true;
		new GameObject("Water", typeof(MeshRenderer), typeof(ScrollUV));
		GameObject turbine = new GameObject("Turbine", typeof(Animation), typeof(WindTurbine));
		ParticleAnimation smoke = new GameObject("Smoke", typeof(ParticleSystem), typeof(ParticleAnimation)).GetComponent<ParticleAnimation>();
		smoke.StartTimeRange = new TimeRange { min = 1f, max = 2f };
		smoke.RunTimeRange = new TimeRange { min = 3f, max = 5f };
		smoke.StopTimeRange = new TimeRange { min = 1f, max = 2f };
		smoke.PauseTimeRange = new TimeRange { min = 2f, max = 4f };
		GameObject spectator = new GameObject("Spectator", typeof(Camera), typeof(CameraLookAt));
		spectator.transform.position = new Vector3(10f, 0f, 0f);
		spectator.GetComponent<CameraLookAt>().target = turbine.transform;
		// A single triangle: vertices at the origin, one unit up and one unit right, with UVs laid
		// out to match, over indices 0, 1 and 2. The same Mesh instance goes to both the
		// MeshFilter and the MeshInstance.
		Mesh grassMesh = new Mesh { name = "Grass", vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 0f) }, triangles = new[] { 0, 1, 2 } };
		GameObject grass = new GameObject("Grass", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshInstance));
		grass.GetComponent<MeshFilter>().sharedMesh = grassMesh;
		grass.GetComponent<MeshInstance>().InstancedMesh = grassMesh;
		// Six clouds, each a new Cloud object with Rigidbody2D and CloudScript, passed through
		// Engine.Asset.
		new GameObject("Env").AddComponent<EnvironmentScript>().clouds = Enumerable.Range(0, 6).Select(i => Engine.Asset(new GameObject("Cloud", typeof(Rigidbody2D), typeof(CloudScript)))).ToArray();
		GameObject pager = new GameObject("Pager", typeof(ScrollRect), typeof(ScrollSnap));
		Paginate paginate = pager.AddComponent<Paginate>();
		GameObject content = Child("Content", pager, typeof(RectTransform));
		// The ScrollRect scrolls the Content child, and the pages are made under Content so they
		// move with it.
		pager.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
		paginate.pages = Enumerable.Range(1, 3).Select(i => Child("Page" + i, content, typeof(RectTransform))).ToArray();
		foreach (GameObject page in paginate.pages)
			Child("Title", page, typeof(Text)).GetComponent<Text>().text = page.name;
		// The dots are made under the pager itself, outside Content, so scrolling does not move
		// them.
		paginate.pageDots = Enumerable.Range(1, 3).Select(i => Child("Dot" + i, pager, typeof(Image)).GetComponent<Image>()).ToArray();
		foreach (Image dot in paginate.pageDots)
			Child("P1", dot.gameObject, typeof(Image)).SetActive(dot.name == "Dot1");
		paginate.pages[1].SetActive(false);
		paginate.pages[2].SetActive(false);
		paginate.prevButton = Child("prevButton", pager);
		paginate.prevButton.SetActive(false);
		paginate.scrollSnap = pager.GetComponent<ScrollSnap>();
		new GameObject("Spinner", typeof(Image), typeof(CycleSprite)).GetComponent<CycleSprite>().sprites = new[] { new Sprite { name = "Tire" }, new Sprite { name = "Wheel" }, new Sprite { name = "Flag" } };
		new GameObject("Fps", typeof(GUIText), typeof(ShowFps));
		new GameObject("Device", typeof(DeviceSize));
		new GameObject("Logo", typeof(iPadScaleDown)).GetComponent<iPadScaleDown>().scale16_9 = 0.8f;
		new GameObject("Notch", typeof(RectTransform), typeof(iPhoneXAdjustment));
		new GameObject("Backdrop", typeof(SpriteRenderer), typeof(SpriteResizer)).GetComponent<SpriteRenderer>().sprite = new Sprite();
		new GameObject("Strip", typeof(SpriteRenderer), typeof(WidthResize)).GetComponent<SpriteRenderer>().sprite = new Sprite();
		new GameObject("Keeper", typeof(DontDestroy));
		new GameObject("Capture", typeof(DebugUtil));
		// The LinkButton gets both URL fields and is handed to the YoyoCaching on its parent
		// panel.
		GameObject yoyos = new GameObject("YoYoPanel", typeof(RectTransform));
		LinkButton link = Child("YoYo", yoyos, typeof(Image), typeof(LinkButton)).GetComponent<LinkButton>();
		link.URL = "https://games.example/yoyo";
		link.ANDROID_URL = "market://details?id=yoyo.example";
		yoyos.AddComponent<YoyoCaching>().yoyo = link;
	}

	static void UIExtensions()
	{
		OptionsMenu options = new GameObject("Options", typeof(OptionsMenu)).GetComponent<OptionsMenu>();
		options.Slider = Child("Slider", options.gameObject, typeof(Slider)).GetComponent<Slider>();
		options.Slider.value = 0.5f;
		AwesomeMenu awesome = new GameObject("AwesomeMenu", typeof(AwesomeMenu)).GetComponent<AwesomeMenu>();
		// AwesomeMenu's Title is a Text on a child of the menu object.
		awesome.Title = Child("Title", awesome.gameObject, typeof(Text)).GetComponent<Text>();
		awesome.DestroyWhenClosed = false;
		awesome.gameObject.SetActive(false);
		GameObject snap = new GameObject("Snap", typeof(ScrollRect), typeof(HorizontalScrollSnap));
		GameObject content = Child("Content", snap, typeof(RectTransform));
		snap.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
		for (int i = 1; i <= 3; i++)
			Child("Screen" + i, content, typeof(RectTransform));
		// The dot is a child of Snap rather than Content. Page 2 is the third Screen under Content
		// when children are counted from zero.
		PaginationScript dot = Child("Dot3", snap, typeof(Image), typeof(PaginationScript)).GetComponent<PaginationScript>();
		dot.Page = 2;
		dot.hss = snap.GetComponent<HorizontalScrollSnap>();
		TestAddingPoints points = new GameObject("Points", typeof(TestAddingPoints)).GetComponent<TestAddingPoints>();
		points.LineRenderer = new GameObject("Line", typeof(UILineRenderer)).GetComponent<UILineRenderer>();
		points.XValue = Child("X", points.gameObject, typeof(Text)).GetComponent<Text>();
		points.YValue = Child("Y", points.gameObject, typeof(Text)).GetComponent<Text>();
		points.XValue.text = "3";
		points.YValue.text = "4";
		UpdateRadialValue radial = new GameObject("RadialInput", typeof(InputField), typeof(UpdateRadialValue)).GetComponent<UpdateRadialValue>();
		radial.input = radial.GetComponent<InputField>();
		// The input and the radial slider are separate root objects, linked only through
		// UpdateRadialValue's fields; the input starts with the text "0.25".
		radial.input.text = "0.25";
		radial.slider = new GameObject("Radial", typeof(Image), typeof(RadialSlider)).GetComponent<RadialSlider>();
		GameObject links = new GameObject("Links", typeof(TextPic), typeof(testHref));
		((RectTransform)links.transform).sizeDelta = new Vector2(400f, 50f);
		// The text carries an anchor tag whose href is "site", and testHref gets the TextPic on
		// the same object.
		links.GetComponent<TextPic>().text = "Visit <a href=site>our site</a>";
		links.GetComponent<testHref>().textPic = links.GetComponent<TextPic>();
	}
}
