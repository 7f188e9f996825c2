// The menu's garage, shop and options screens, and the garage's show models ("Vehicles/Show/<name>":
// a blank model with the car components the garage calls and a body to paint).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void MenuGarageAndShop(MenuLogic menu)
	{
		// Registers a show-model factory for each car name under "Vehicles/Show/<name>". foreach
		// gives each iteration its own name variable, so each lambda captures its own car.
		foreach (string name in new[] { "Beetle 1", "Custom Beetle", "Pickup", "Custom Pickup", "Buggy", "Monster Truck" })
			Resources.Assets["Vehicles/Show/" + name] = () =>
			{
				GameObject model = null;
				Engine.Build(() =>
				{
					// The model is made inside the Engine.Build callback and read after Build
					// returns. It carries the car components with CarControl disabled, plus a Body
					// child with MeshRenderer and TextureChanger, like the race car's Body.
					model = new GameObject(name, typeof(Rigidbody), typeof(TorqueCurve), typeof(Powertrain));
					model.AddComponent<CarControl>().enabled = false;
					Child(model, "Body").AddComponent<MeshRenderer>().gameObject.AddComponent<TextureChanger>();
					Engine.Asset(model);
				});
				return model;
			};

		// These local helpers parent without keeping world position; Label puts a Text on a new
		// child and defaults its text to empty.
		GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
		Text Label(GameObject parent, string name, string text = "")
		{
			Text label = Child(parent, name).AddComponent<Text>();
			label.text = text;
			return label;
		}

		menu.GarageMenu = new GameObject("Garage");
		// The garage starts inactive, and GaragePanel's g points to the Garage on the same object.
		menu.GarageMenu.SetActive(false);
		Garage garage = menu.GarageMenu.AddComponent<Garage>();
		menu.GarageMenu.AddComponent<GaragePanel>().g = garage;
		garage.Coins = Label(menu.GarageMenu, "coins.value");
		garage.Coins.gameObject.AddComponent<Animator>();
		garage.Unlock = Child(menu.GarageMenu, "Unlock").AddComponent<Button>();
		Label(garage.Unlock.gameObject, "garage.unlock", "UNLOCK");
		menu.GarageMenu.AddComponent<CarView>();
		Child(menu.GarageMenu, "PaintButton").AddComponent<PaintButton>();

		menu.shopMenu = new GameObject("Shop");
		menu.shopMenu.SetActive(false);
		Shop shop = menu.shopMenu.AddComponent<Shop>();
		// MainMenu is copied from the menu at this call, so menu.MainMenu must already be set.
		shop.MainMenu = menu.MainMenu;
		shop.storeItemsPanel = Child(menu.shopMenu, "storeItemsPanel");
		// The five store items keep this order, and the labels below index into it: 0 to 2 are the
		// coin packs, 3 is removeads and 4 is combo.
		shop.storeItems = new[] { "coinpack1", "coinpack2", "coinpack3", "removeads", "combo" }.Select(n => Child(menu.shopMenu, "storeItem_" + n)).ToArray();
		shop.coinPack1Value = Label(shop.storeItems[0], "amount.value");
		shop.coinPack2Value = Label(shop.storeItems[1], "amount.value");
		shop.coinPack3Value = Label(shop.storeItems[2], "amount.value");
		shop.coinPack1DollarCost = Label(shop.storeItems[0], "price.value");
		shop.coinPack2DollarCost = Label(shop.storeItems[1], "price.value");
		shop.coinPack3DollarCost = Label(shop.storeItems[2], "price.value");
		shop.removeAdsDollarCost = Label(shop.storeItems[3], "price.value");
		shop.comboDollarCost = Label(shop.storeItems[4], "price.value");

		menu.OptionsMenu = new GameObject("Options");
		Options options = menu.OptionsMenu.AddComponent<Options>();
		options.sfxSlider = Child(menu.OptionsMenu, "SFX").AddComponent<Slider>();
		options.MusicSlider = Child(menu.OptionsMenu, "Music").AddComponent<Slider>();
		options.VoiceSlider = Child(menu.OptionsMenu, "Voice").AddComponent<Slider>();
		// Each listener ignores the slider value and calls its handler with true.
		options.sfxSlider.onValueChanged.AddListener(v => options.OnSoundVolume(true));
		options.MusicSlider.onValueChanged.AddListener(v => options.OnMusicVolume(true));
		options.VoiceSlider.onValueChanged.AddListener(v => options.OnVoiceVolume(true));
		options.arrow = Child(menu.OptionsMenu, "Arrows").AddComponent<Image>();
		options.tilt = Child(menu.OptionsMenu, "Tilt").AddComponent<Image>();
		options.wheel = Child(menu.OptionsMenu, "Wheel").AddComponent<Image>();
		foreach (Image scheme in new[] { options.arrow, options.tilt, options.wheel })
			Label(Child(scheme.gameObject, "1"), "options." + scheme.name.ToLower(), scheme.name.ToUpper());
		options.MphObject = Label(menu.OptionsMenu, "options.mph", "MPH").gameObject;
		options.KmhObject = Label(menu.OptionsMenu, "options.kmh", "KM/H").gameObject;
	}
}
