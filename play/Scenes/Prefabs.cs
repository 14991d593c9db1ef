using UnityEngine;

public static partial class SceneTable
{
	/// <summary>What Resources.Load finds: the car and tank prefabs and the small ones the code loads.</summary>
	static void Prefabs()
	{
		for (int i = 0; i < CarNames.Length; i++)
		{
			int n = i;
			Host.RegisterPrefab("Vehicles/" + CarNames[n], () => Vehicle(CarNames[n], n, false));
		}
		for (int i = 0; i < TankNames.Length; i++)
		{
			int n = i;
			Host.RegisterPrefab("VehiclesTanks/" + TankNames[n], () => Vehicle(TankNames[n], n, true));
		}
		Host.RegisterPrefab("PickupCrate", Crate);
		Host.RegisterPrefab("BlobShadow", () =>
		{
			GameObject go = Obj("BlobShadow");
			Add<MeshRenderer>(go);
			Add<BlobShadow>(go);
			return go;
		});
		Host.RegisterPrefab("PlayerNameText", () =>
		{
			GameObject go = Obj("PlayerNameText");
			Label(go, "NameLabel");
			Add<PlayerNameTextFollow>(go);
			return go;
		});
		Host.RegisterPrefab("Coin", () =>
		{
			GameObject go = Obj("Coin");
			Add<MeshRenderer>(Obj("model", go), r => r.sharedMaterials = new[] { new Material { name = "coin" }, new Material { name = "coin_face" } });
			Add<SphereCollider>(go, c => { c.isTrigger = true; c.radius = 1.5f; });
			Add<Coin>(go, c => c.coinTextures = new Texture[] { new Texture2D { name = "coin_yellow" }, new Texture2D { name = "coin_blue" }, new Texture2D { name = "coin_red" } });
			return go;
		});
		Host.RegisterAsset("Arial50BoldDynamic", () => Add<UIFont>(Obj("Arial50BoldDynamic")));
	}

	/// <summary>
	/// A car (index into CarNames) or tank (index into TankNames): VehiclePhysics, Rigidbody (the script adds its own
	/// gravity) and the chassis box on the root (tag Player, layer 8), four wheels with their suspension arms, the body
	/// "mesh" painted with the "Custom/Tank" shader, the engine's looping sound, tail lights, door hinges, and the skid
	/// and boost effects. Base stats 0..10 (VehicleStatsModifier, TankStatsModifier) differ from vehicle to vehicle.
	/// </summary>
	static GameObject Vehicle(string name, int index, bool tank)
	{
		GameObject car = Obj(name);
		car.tag = "Player";
		car.layer = 8;
		Add<Rigidbody>(car, r => { r.useGravity = false; r.mass = 1f; });
		Add<BoxCollider>(car, b => { b.center = new Vector3(0f, 0.5f, 0f); b.size = new Vector3(2f, 1f, 4f); });
		Add<PhotonView>(car);
		Add<AudioSource>(car, a => { a.clip = new AudioClip { name = "engine" }; a.loop = true; });

		GameObject mesh = Obj("mesh", car, new Vector3(0f, 0.5f, 0f));
		Add<MeshRenderer>(mesh, r => r.sharedMaterials = new[] { new Material(Shader.Find("Custom/Tank")) { name = "body" }, new Material { name = "glass" } });
		foreach (Vector3 p in new[] { new Vector3(-1f, 0f, 1.5f), new Vector3(1f, 0f, 1.5f), new Vector3(-1f, 0f, -1.5f), new Vector3(1f, 0f, -1.5f) })
		{
			GameObject wheel = Obj(p.z > 0f ? (p.x < 0f ? "Wheel_FL" : "Wheel_FR") : (p.x < 0f ? "Wheel_RL" : "Wheel_RR"), car, p);
			MeshRenderer tyre = Add<MeshRenderer>(Obj("tyre", wheel), r => r.sharedMaterials = new[] { new Material { name = "rim" }, new Material { name = "tread" } });
			Add<Wheel>(wheel, w => w.rendererToShiftTextureOffset = tyre);
			// The suspension arm from the body to the wheel.
			GameObject arm = Obj(wheel.name + "_arm", car, new Vector3(p.x * 0.4f, 0.4f, p.z));
			Add<MeshRenderer>(arm);
			Add<SuspensionLookAt>(arm, l => l.target = tyre.transform);
		}
		foreach (string side in new[] { "L", "R" })
			Obj("door", Add<HingeJoint>(Obj("DoorHinge_" + side, car, new Vector3(side == "L" ? -1f : 1f, 0.5f, 0.5f))).gameObject);

		GameObject boost = Obj("Boost", car, new Vector3(0f, 0.5f, -2f));
		Add<ParticleEmitter>(Obj("Flame", boost), e => e.emit = false);
		Add<ParticleSystem>(Obj("Sparks", boost), s => s.playOnAwake = false);
		GameObject skid = Obj("Skidding", car);
		Add<ParticleEmitter>(Obj("SmokeL", skid, new Vector3(-1f, 0f, -1.5f)), e => e.emit = false);
		Add<ParticleEmitter>(Obj("SmokeR", skid, new Vector3(1f, 0f, -1.5f)), e => e.emit = false);

		Add<VehiclePhysics>(car);
		Add<PlayerController>(car);
		Add<VehicleGraphics>(car, g =>
		{
			g.vehicleModel = mesh.transform;
			g.boost = boost;
			g.skidding = skid;
			g.light1 = Add<Light>(Obj("TailLight1", car, new Vector3(-0.8f, 0.5f, -2f)), l => l.color = Color.red);
			g.light2 = Add<Light>(Obj("TailLight2", car, new Vector3(0.8f, 0.5f, -2f)), l => l.color = Color.red);
		});
		Add<VehicleStunting>(car);
		Add<VehicleColor>(car);
		Add<VehicleSound>(car);
		Add<NetworkRigidbody>(car);
		// Later cars are faster and boost longer, early ones handle better; mass classes mix.
		Add<VehicleStatsModifier>(car, s =>
		{
			s.baseVehicleMass = (index * 7 + 2) % 10;
			s.topspeed = Mathf.Clamp(2 + index / 4 + index % 3, 0, 10);
			s.acceleration = Mathf.Clamp(3 + index / 5 + (index + 1) % 3, 0, 10);
			s.boost = Mathf.Clamp(1 + index / 3 + index % 2, 0, 10);
			s.handling = Mathf.Clamp(7 - index / 6 + index % 4, 0, 10);
		});
		if (tank)
		{
			Add<TankStatsModifier>(car, t =>
			{
				t.fireRate = new[] { 5, 3, 8, 6, 2 }[index];
				t.firePower = new[] { 5, 8, 3, 6, 9 }[index];
				t.tankMass = new[] { 5, 7, 3, 4, 9 }[index];
			});
			Add<Shooter>(Obj("Gun", Obj("Turret", car, new Vector3(0f, 1.2f, 0f)), new Vector3(0f, 0f, 2f)));
		}
		return car;
	}

	/// <summary>The falling crate: a trigger over the crate and its balloon, in the colours and textures of its kinds.</summary>
	static GameObject Crate()
	{
		GameObject go = Obj("PickupCrate");
		Add<BoxCollider>(go, b => { b.isTrigger = true; b.center = new Vector3(0f, 1.5f, 0f); b.size = new Vector3(3f, 3f, 3f); });
		MeshRenderer crate = Add<MeshRenderer>(Obj("crate", go, new Vector3(0f, 1f, 0f)));
		MeshRenderer balloon = Add<MeshRenderer>(Obj("balloon", go, new Vector3(0f, 4f, 0f)));
		Add<PickupCrate>(go, p =>
		{
			p.crate = crate;
			p.balloon = balloon;
			p.nitroColor = new Color(0.2f, 0.6f, 1f);
			p.rapidFireColor = new Color(1f, 0.3f, 0.1f);
			p.nitroTexture = new Texture2D { name = "crate_nitro" };
			p.rapidTexture = new Texture2D { name = "crate_rapid" };
		});
		return go;
	}
}
