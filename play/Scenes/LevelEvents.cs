using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// A car level's event objects: two race tracks east of the ramps (EventManager.raceTrackFirstCheckpoints),
	/// each a ring of RaceCheckpoint gates, and the Tag event's stunt props ("StuntObjects"): two kicker ramps
	/// straight on past the big jump, each piece a prop. Collect drops its coins round the player and Find the gap
	/// uses the level's gaps, so neither needs objects here; the tank level has none.
	/// </summary>
	static void EventObjects(int scene, GameObject root)
	{
		if (scene < 3 || scene > 6) return;
		EventManager events = GameObject.Find("GameManager").GetComponent<EventManager>();
		events.raceTrackFirstCheckpoints = new[]
		{
			Track(root, 1, new Vector3(1000f, 0f, 250f), new Vector3(1000f, 0f, 550f), new Vector3(1200f, 0f, 550f), new Vector3(1200f, 0f, 250f)),
			Track(root, 2, new Vector3(1000f, 0f, 750f), new Vector3(1000f, 0f, 1050f), new Vector3(1250f, 0f, 900f))
		};
		GameObject props = Obj("StuntObjects", root);
		Kicker(props, "KickerA", new Vector3(500f, 0f, 650f));
		Kicker(props, "KickerB", new Vector3(500f, 0f, 900f));
	}

	/// <summary>A ring of gates through the ground points, in order; the first is "First CheckPoint n". Each gate is a
	/// 40×10×4 trigger centred 5 m up, facing between the legs it joins, with its ring renderer.</summary>
	static GameObject Track(GameObject root, int n, params Vector3[] points)
	{
		GameObject track = Obj("RaceTrack" + n, root);
		RaceCheckpoint[] gates = new RaceCheckpoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 prev = points[(i + points.Length - 1) % points.Length], next = points[(i + 1) % points.Length];
			GameObject gate = Box(i == 0 ? "First CheckPoint " + n : "CheckPoint " + n + "." + i, track, points[i] + Vector3.up * 5f, new Vector3(40f, 10f, 4f), true);
			gate.transform.rotation = Quaternion.LookRotation((next - points[i]).normalized + (points[i] - prev).normalized);
			MeshRenderer ring = Add<MeshRenderer>(Obj("Ring", gate));
			int index = i;
			gates[i] = Add<RaceCheckpoint>(gate, c => { c.firstCheckpoint = index == 0; c.ren = ring; });
		}
		for (int i = 0; i < gates.Length; i++) gates[i].nextCheckpoint = gates[(i + 1) % gates.Length];
		return gates[0].gameObject;
	}

	/// <summary>A kicker ramp rising towards +z from its foot: three solid pieces at 8, 16 and 24 degrees, each a prop with its renderer.</summary>
	static void Kicker(GameObject props, string name, Vector3 foot)
	{
		for (int i = 1; i <= 3; i++)
		{
			Quaternion tilt = Quaternion.Euler(-8f * i, 0f, 0f);
			GameObject piece = Box(name + i, props, foot + tilt * new Vector3(0f, -1f, 4f), new Vector3(30f, 2f, 8f));
			piece.transform.rotation = tilt;
			Add<MeshRenderer>(piece);
			foot += tilt * Vector3.forward * 8f;
		}
	}
}
