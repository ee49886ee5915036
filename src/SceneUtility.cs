/*
 * Converts between the Scenes enum, build indexes, scene names and asset paths through hand-kept
 * switch tables that must stay in step with each other and with the build settings. GetIndex and
 * GetSceneID(int) are inverse tables, as are GetStringName and GetSceneIDFromName, while
 * GetSceneID(string) matches full asset paths. GetActiveSceneID and GetSceneID(Scene) choose
 * between name lookup and index lookup depending on whether asset bundles are disabled. No lookup
 * throws: a miss logs a warning and returns a fallback, which is 0 for indexes, an empty string
 * for names and Scenes.None for IDs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Adding or reordering a scene means editing every table here, since none of them is derived from
/// another.
/// </summary>
public static class SceneUtility {
	/// <summary>
	/// Returns the hard-coded build index, from 0 for scene_start to 25 for scene_level_moveOn. For
	/// example, scene_level_sadness gives 7, and GetSceneID(7) maps back to scene_level_sadness.
	/// </summary>
	public static int GetIndex(Scenes scene) {
		switch (scene) {
			// Scenes.None shares index 0 with scene_start, so the returned number alone cannot
			// tell an invalid argument from the start scene; only the warning shows the
			// difference.
			case Scenes.None:
				Debug.LogWarning("Scenes.None is an invalid argument! Returning 0");
				return 0;
			case Scenes.scene_start:
				return 0;
			case Scenes.scene_end_credits:
				return 1;
			case Scenes.scene_end_landing:
				return 2;
			case Scenes.scene_debug:
				return 3;
			case Scenes.scene_menu:
				return 4;
			case Scenes.scene_level_bubbles:
				return 5;
			case Scenes.scene_level_drifting:
				return 6;
			case Scenes.scene_level_sadness:
				return 7;
			case Scenes.scene_level_lettingGo:
				return 8;
			case Scenes.scene_debug_touchInput:
				return 9;
			case Scenes.scene_level_adulthood3:
				return 10;
			case Scenes.scene_level_discovery2:
				return 11;
			case Scenes.scene_level_crash2:
				return 12;
			case Scenes.scene_level_together:
				return 13;
			case Scenes.scene_level_map2:
				return 14;
			case Scenes.scene_level_argument:
				return 15;
			case Scenes.scene_level_dreams:
				return 16;
			case Scenes.scene_level_faded:
				return 17;
			case Scenes.scene_level_erosion:
				return 18;
			case Scenes.scene_level_movingIn3:
				return 19;
			case Scenes.scene_level_movingOut3:
				return 20;
			case Scenes.scene_level_fight:
				return 21;
			case Scenes.scene_level_memories:
				return 22;
			case Scenes.scene_level_inspiration:
				return 23;
			case Scenes.scene_level_wakeUp:
				return 24;
			case Scenes.scene_level_moveOn:
				return 25;
		}

		// Reached only by enum values that have no case, such as an integer cast to Scenes, and
		// these also fall back to index 0.
		Debug.LogWarning("Scene " + scene.ToString() + " not found");
		return 0;
	}

	/// <summary>
	/// For every listed scene the returned name equals the enum member's name and is the key that
	/// GetSceneIDFromName accepts.
	/// </summary>
	public static string GetStringName(Scenes scene) {
		switch (scene) {
			case Scenes.None:
				Debug.LogWarning("Scenes.None is an invalid argument! Returning 0");
				// None yields an empty string, the same result an unlisted value gets below.
				return "";
			case Scenes.scene_start:
				return "scene_start";
			case Scenes.scene_end_credits:
				return "scene_end_credits";
			case Scenes.scene_end_landing:
				return "scene_end_landing";
			case Scenes.scene_debug:
				return "scene_debug";
			case Scenes.scene_menu:
				return "scene_menu";
			case Scenes.scene_level_bubbles:
				return "scene_level_bubbles";
			case Scenes.scene_level_drifting:
				return "scene_level_drifting";
			case Scenes.scene_level_sadness:
				return "scene_level_sadness";
			case Scenes.scene_level_lettingGo:
				return "scene_level_lettingGo";
			case Scenes.scene_debug_touchInput:
				return "scene_debug_touchInput";
			case Scenes.scene_level_adulthood3:
				return "scene_level_adulthood3";
			case Scenes.scene_level_discovery2:
				return "scene_level_discovery2";
			case Scenes.scene_level_crash2:
				return "scene_level_crash2";
			case Scenes.scene_level_together:
				return "scene_level_together";
			case Scenes.scene_level_map2:
				return "scene_level_map2";
			case Scenes.scene_level_argument:
				return "scene_level_argument";
			case Scenes.scene_level_dreams:
				return "scene_level_dreams";
			case Scenes.scene_level_faded:
				return "scene_level_faded";
			case Scenes.scene_level_erosion:
				return "scene_level_erosion";
			case Scenes.scene_level_movingIn3:
				return "scene_level_movingIn3";
			case Scenes.scene_level_movingOut3:
				return "scene_level_movingOut3";
			case Scenes.scene_level_fight:
				return "scene_level_fight";
			case Scenes.scene_level_memories:
				return "scene_level_memories";
			case Scenes.scene_level_inspiration:
				return "scene_level_inspiration";
			case Scenes.scene_level_wakeUp:
				return "scene_level_wakeUp";
			case Scenes.scene_level_moveOn:
				return "scene_level_moveOn";
		}

		// An unlisted value gets an empty string here, and GetSceneIDFromName would turn that
		// string into Scenes.None.
		Debug.LogWarning("Scene " + scene.ToString() + " not found");
		return "";
	}

	/// <summary>
	/// Resolves the active scene to its enum value. With asset bundles enabled it matches by scene
	/// name; otherwise it matches by build index, so a menu scene at build index 4 resolves through
	/// that case of GetSceneID(int).
	/// </summary>
	public static Scenes GetActiveSceneID() {
		Scene scene = SceneManager.GetActiveScene();

		if(!BundleManager.AssetBundlesDisabled) {
			return SceneUtility.GetSceneIDFromName(scene.name);
		} else {
			// The build index goes through the 0 to 25 table, so this branch is only right while
			// that table matches the build settings.
			return SceneUtility.GetSceneID(scene.buildIndex);
		}
	}

	/// <summary>
	/// Makes the same choice as GetActiveSceneID for any loaded scene. A scene that matches neither
	/// table comes back as Scenes.None with a warning.
	/// </summary>
	public static Scenes GetSceneID(UnityEngine.SceneManagement.Scene scene) {
		if(!BundleManager.AssetBundlesDisabled) {
			return SceneUtility.GetSceneIDFromName(scene.name);
		} else {
			return SceneUtility.GetSceneID(scene.buildIndex);
		}
	}

	/// <summary>
	/// Matches an exact, case-sensitive asset path. The menu sits under Menu/, levels under
	/// Levels/, the touch debug scene under Debug/ and the rest directly in Scenes/. A bare name
	/// such as scene_menu, or a path in another folder, misses and yields Scenes.None.
	/// </summary>
	public static Scenes GetSceneID(string path) {
		switch (path) {
			case "Assets/_Game/Scenes/scene_start.unity":
				return Scenes.scene_start;
			case "Assets/_Game/Scenes/scene_end_credits.unity":
				return Scenes.scene_end_credits;
			case "Assets/_Game/Scenes/scene_end_landing.unity":
				return Scenes.scene_end_landing;
			case "Assets/_Game/Scenes/scene_debug.unity":
				return Scenes.scene_debug;
			case "Assets/_Game/Scenes/Menu/scene_menu.unity":
				return Scenes.scene_menu;
			case "Assets/_Game/Scenes/Levels/scene_level_bubbles.unity":
				return Scenes.scene_level_bubbles;
			case "Assets/_Game/Scenes/Levels/scene_level_drifting.unity":
				return Scenes.scene_level_drifting;
			case "Assets/_Game/Scenes/Levels/scene_level_sadness.unity":
				return Scenes.scene_level_sadness;
			case "Assets/_Game/Scenes/Levels/scene_level_lettingGo.unity":
				return Scenes.scene_level_lettingGo;
			case "Assets/_Game/Scenes/Debug/scene_debug_touchInput.unity":
				return Scenes.scene_debug_touchInput;
			case "Assets/_Game/Scenes/Levels/scene_level_adulthood3.unity":
				return Scenes.scene_level_adulthood3;
			case "Assets/_Game/Scenes/Levels/scene_level_discovery2.unity":
				return Scenes.scene_level_discovery2;
			case "Assets/_Game/Scenes/Levels/scene_level_crash2.unity":
				return Scenes.scene_level_crash2;
			case "Assets/_Game/Scenes/Levels/scene_level_together.unity":
				return Scenes.scene_level_together;
			case "Assets/_Game/Scenes/Levels/scene_level_map2.unity":
				return Scenes.scene_level_map2;
			case "Assets/_Game/Scenes/Levels/scene_level_argument.unity":
				return Scenes.scene_level_argument;
			case "Assets/_Game/Scenes/Levels/scene_level_dreams.unity":
				return Scenes.scene_level_dreams;
			case "Assets/_Game/Scenes/Levels/scene_level_faded.unity":
				return Scenes.scene_level_faded;
			case "Assets/_Game/Scenes/Levels/scene_level_erosion.unity":
				return Scenes.scene_level_erosion;
			case "Assets/_Game/Scenes/Levels/scene_level_movingIn3.unity":
				return Scenes.scene_level_movingIn3;
			case "Assets/_Game/Scenes/Levels/scene_level_movingOut3.unity":
				return Scenes.scene_level_movingOut3;
			case "Assets/_Game/Scenes/Levels/scene_level_fight.unity":
				return Scenes.scene_level_fight;
			case "Assets/_Game/Scenes/Levels/scene_level_memories.unity":
				return Scenes.scene_level_memories;
			case "Assets/_Game/Scenes/Levels/scene_level_inspiration.unity":
				return Scenes.scene_level_inspiration;
			case "Assets/_Game/Scenes/Levels/scene_level_wakeUp.unity":
				return Scenes.scene_level_wakeUp;
			case "Assets/_Game/Scenes/Levels/scene_level_moveOn.unity":
				return Scenes.scene_level_moveOn;
		}

		// A null path also lands here, because no case matches it and string concatenation accepts
		// null.
		Debug.LogWarning("Scene " + path + " not found");
		return Scenes.None;
	}

	/// <summary>
	/// Exact, case-sensitive match on the scene name, used when asset bundles are enabled.
	/// scene_Menu, or a name that carries the .unity extension, returns Scenes.None.
	/// </summary>
	public static Scenes GetSceneIDFromName(string name) {
		switch (name) {
			case "scene_start":
				return Scenes.scene_start;
			case "scene_end_credits":
				return Scenes.scene_end_credits;
			case "scene_end_landing":
				return Scenes.scene_end_landing;
			case "scene_debug":
				return Scenes.scene_debug;
			case "scene_menu":
				return Scenes.scene_menu;
			case "scene_level_bubbles":
				return Scenes.scene_level_bubbles;
			case "scene_level_drifting":
				return Scenes.scene_level_drifting;
			case "scene_level_sadness":
				return Scenes.scene_level_sadness;
			case "scene_level_lettingGo":
				return Scenes.scene_level_lettingGo;
			case "scene_debug_touchInput":
				return Scenes.scene_debug_touchInput;
			case "scene_level_adulthood3":
				return Scenes.scene_level_adulthood3;
			case "scene_level_discovery2":
				return Scenes.scene_level_discovery2;
			case "scene_level_crash2":
				return Scenes.scene_level_crash2;
			case "scene_level_together":
				return Scenes.scene_level_together;
			case "scene_level_map2":
				return Scenes.scene_level_map2;
			case "scene_level_argument":
				return Scenes.scene_level_argument;
			case "scene_level_dreams":
				return Scenes.scene_level_dreams;
			case "scene_level_faded":
				return Scenes.scene_level_faded;
			case "scene_level_erosion":
				return Scenes.scene_level_erosion;
			case "scene_level_movingIn3":
				return Scenes.scene_level_movingIn3;
			case "scene_level_movingOut3":
				return Scenes.scene_level_movingOut3;
			case "scene_level_fight":
				return Scenes.scene_level_fight;
			case "scene_level_memories":
				return Scenes.scene_level_memories;
			case "scene_level_inspiration":
				return Scenes.scene_level_inspiration;
			case "scene_level_wakeUp":
				return Scenes.scene_level_wakeUp;
			case "scene_level_moveOn":
				return Scenes.scene_level_moveOn;
		}

		Debug.LogWarning("Scene " + name + " not found");
		return Scenes.None;
	}

	/// <summary>
	/// Inverse of GetIndex: 0 to 25 map back to scenes, and any other number, negative or above 25,
	/// logs a warning and returns Scenes.None.
	/// </summary>
	public static Scenes GetSceneID(int index) {
		switch (index) {
			case 0:
				return Scenes.scene_start;
			case 1:
				return Scenes.scene_end_credits;
			case 2:
				return Scenes.scene_end_landing;
			case 3:
				return Scenes.scene_debug;
			case 4:
				return Scenes.scene_menu;
			case 5:
				return Scenes.scene_level_bubbles;
			case 6:
				return Scenes.scene_level_drifting;
			case 7:
				return Scenes.scene_level_sadness;
			case 8:
				return Scenes.scene_level_lettingGo;
			case 9:
				return Scenes.scene_debug_touchInput;
			case 10:
				return Scenes.scene_level_adulthood3;
			case 11:
				return Scenes.scene_level_discovery2;
			case 12:
				return Scenes.scene_level_crash2;
			case 13:
				return Scenes.scene_level_together;
			case 14:
				return Scenes.scene_level_map2;
			case 15:
				return Scenes.scene_level_argument;
			case 16:
				return Scenes.scene_level_dreams;
			case 17:
				return Scenes.scene_level_faded;
			case 18:
				return Scenes.scene_level_erosion;
			case 19:
				return Scenes.scene_level_movingIn3;
			case 20:
				return Scenes.scene_level_movingOut3;
			case 21:
				return Scenes.scene_level_fight;
			case 22:
				return Scenes.scene_level_memories;
			case 23:
				return Scenes.scene_level_inspiration;
			case 24:
				return Scenes.scene_level_wakeUp;
			case 25:
				return Scenes.scene_level_moveOn;
		}

		Debug.LogWarning("Scene " + index.ToString() + " not found");
		// Scenes.None is the shared miss value for all three ID lookups, so callers can compare
		// against it.
		return Scenes.None;
	}
}
