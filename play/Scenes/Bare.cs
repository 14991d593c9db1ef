using UnityEngine;

public static partial class SceneTable
{
	// Bare entries until their issues fill them.
	static void MainMenu() { }
	static void Garage() { }
	static void Level(int level) { }
	static void TankGarage() { }
	static void TankLevel() { }
	static void Prefabs() { }
}
