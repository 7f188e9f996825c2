// The race cars: what each car prefab holds (CarControl, Powertrain, TorqueCurve, a WheelPhysics per
// wheel, the trigger collider, the "CarCamera" child).
using UnityEngine;

public static partial class Scenes
{
	// id, mass, torque multiplier, wheel radius
	static readonly (string id, float mass, float torque, float radius)[] cars =
	{
		("Vehicles/Beetle 1", 900f, 1f, 0.35f),
		("Vehicles/Custom Beetle", 900f, 1.25f, 0.35f),
		("Vehicles/Pickup", 1400f, 1.5f, 0.42f),
		("Vehicles/Custom Pickup", 1500f, 1.7f, 0.5f),
		("Vehicles/Buggy", 700f, 1.1f, 0.4f),
		("Vehicles/Monster Truck", 2200f, 2.8f, 0.7f),
	};

	/// <summary>
	/// Registers one lazy factory per table row; a car is built only when its factory is invoked,
	/// not at registration.
	/// </summary>
	static partial void RegisterCars()
	{
		foreach (var c in cars)
		{
			string id = c.id;
			Resources.Assets[id] = () =>
			{
				GameObject prefab = null;
				Engine.Build(() => prefab = Engine.Asset(Car(id)), false);
				return prefab;
			};
		}
	}

	/// <summary>Builds the car with the given vehicle id, as its prefab holds it (no driver: the race adds one).</summary>
	public static GameObject Car(string id)
	{
		// Looks the row up by id. An unknown id finds the default tuple, which gives mass 0 and
		// wheel radius 0.
		var c = System.Array.Find(cars, x => x.id == id);
		GameObject car = new GameObject(id);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = c.mass;
		BoxCollider box = car.AddComponent<BoxCollider>();
		// Heights follow the wheel radius: the box center sits 0.55 above it, so the Pickup
		// (radius 0.42) gets 0.97.
		box.center = new Vector3(0f, c.radius + 0.55f, 0f);
		box.size = new Vector3(1.7f, 0.9f, 3.8f);
		TorqueCurve curve = car.AddComponent<TorqueCurve>();
		curve.torques = new[] { Pair(1000f, 250f), Pair(3000f, 320f), Pair(4500f, 350f), Pair(6000f, 310f), Pair(8000f, 200f) };
		// Scales each pair in place, so the 350 peak at 4500 RPM becomes 980 for the Monster
		// Truck's 2.8 multiplier.
		foreach (TorqueRPMPair p in curve.torques)
			p.Torque *= c.torque;
		Powertrain powertrain = car.AddComponent<Powertrain>();
		powertrain.gearRatios = new[] { -4f, 0f, 5f, 3.2f, 2.3f, 1.7f, 1.3f };
		CarControl control = car.AddComponent<CarControl>();
		control.FMOD_event = "event:/CarSounds/Engine";
		car.AddComponent<CarParticleControl>();
		// Both fields take the one box collider, which is also the only chassis collider.
		control.gamelogicCollider = control.lokharito = box;
		control.chassisColliders = new Collider[] { box };
		control.centerOfMass = Child(car, "CenterOfMass", new Vector3(0f, c.radius + 0.2f, -0.15f)).transform;
		control.Top = Child(car, "Top", new Vector3(0f, c.radius + 1.2f, 0f)).transform;
		string[] names = { "FL", "FR", "RL", "RR" };
		control.Wheels = new Transform[4];
		WheelPhysics[] wheels = new WheelPhysics[4];
		for (int i = 0; i < 4; i++)
		{
			// The index places each wheel. Even indices sit at x -0.8 and odd ones at 0.8; indices
			// 0 and 1 sit at z 1.3 and indices 2 and 3 at z -1.3. So FL is at (-0.8, radius + 0.1,
			// 1.3). Only FL and FR steer, and all four drive.
			GameObject wheel = Child(car, names[i], new Vector3(i % 2 == 0 ? -0.8f : 0.8f, c.radius + 0.1f, i < 2 ? 1.3f : -1.3f));
			Child(wheel, "Tire", Vector3.zero);
			// WheelPhysics sits on a child named after the wheel plus "Physics", while
			// control.Wheels keeps the outer wheel transform.
			wheels[i] = Child(wheel, names[i] + "Physics", Vector3.zero).AddComponent<WheelPhysics>();
			wheels[i].radius = c.radius;
			wheels[i].suspensionTravel = 0.3f;
			wheels[i].SteerWheel = i < 2;
			wheels[i].DriveWheel = true;
			wheels[i].body = body;
			wheels[i].carControl = control;
			control.Wheels[i] = wheel.transform;
		}
		// Pairing needs its own loop because each wheel's partner must already exist. i ^ 1 pairs
		// 0 with 1 and 2 with 3, so each wheel pairs with the other wheel on its axle.
		for (int i = 0; i < 4; i++)
			wheels[i].Pair = wheels[i ^ 1];
		control.armFLGraphics = Arm(car, "ArmFL");
		control.armFRGraphics = Arm(car, "ArmFR");
		control.armRLGraphics = Arm(car, "ArmRL");
		control.armRRGraphics = Arm(car, "ArmRR");
		GameObject camera = Child(car, "CarCamera", Vector3.zero);
		camera.AddComponent<CarCamera>();
		Child(camera, "hoodcam", new Vector3(0f, c.radius + 1.1f, 0.6f));
		Child(camera, "roofcam", new Vector3(0f, c.radius + 2.2f, -0.5f));
		// The camera rig starts inactive, together with its hoodcam and roofcam children.
		camera.SetActive(false);
		Child(car, "Body", box.center).AddComponent<MeshRenderer>().gameObject.AddComponent<TextureChanger>();
		Child(car, "Sound", Vector3.zero).AddComponent<SoundControl>().gameObject.AddComponent<EngineSound>();
		return car;
	}

	static TorqueRPMPair Pair(float rpm, float torque)
	{
		return new TorqueRPMPair { RPM = rpm, Torque = torque };
	}

	/// <summary>
	/// Parents without keeping world position and then sets the offset, so positions are relative
	/// to the parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = position;
		return go;
	}

	static Transform Arm(GameObject car, string name)
	{
		GameObject arm = Child(car, name, Vector3.zero);
		arm.AddComponent<Animation>();
		arm.AddComponent<AnimationControl>();
		return arm.transform;
	}
}
