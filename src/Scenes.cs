/// <summary>
/// Identifies scenes by fixed signed 32-bit values, with None as zero. The values carry no order
/// and mean nothing in arithmetic, so compare them only for equality. Each trailing comment repeats
/// its member's name and value and should stay in step with it. Unity stores enum fields as their
/// numbers, so changing a value breaks any serialized reference to that scene, while renaming a
/// member does not. A new scene needs a value not already used, since two members sharing one
/// become interchangeable.
/// </summary>
public enum Scenes
{
  None = 0,
  scene_start = -88038750, // scene_start -88038750
  scene_end_credits = 517822456, // scene_end_credits 517822456
  scene_end_landing = 1684634932, // scene_end_landing 1684634932
  scene_debug = -1893936011, // scene_debug -1893936011
  scene_menu = -1548282900, // scene_menu -1548282900

  scene_level_bubbles = -335064599, // scene_level_bubbles -335064599
  scene_level_drifting = -1980906997, // scene_level_drifting -1980906997
  scene_level_sadness = -2060394426, // scene_level_sadness -2060394426
  scene_level_lettingGo = -1527054166, // scene_level_lettingGo -1527054166
  scene_debug_touchInput = 2044277608, // scene_debug_touchInput 2044277608
  scene_level_adulthood3 = 139513569, // scene_level_adulthood3 139513569
  scene_level_discovery2 = -873237242, // scene_level_discovery2 -873237242
  scene_level_crash2 = -347894074, // scene_level_crash2 -347894074
  scene_level_together = -177833020, // scene_level_together -177833020
  scene_level_map2 = 1383709182, // scene_level_map2 1383709182
  scene_level_argument = -1428891885, // scene_level_argument -1428891885
  scene_level_dreams = -133257695, // scene_level_dreams -133257695
  scene_level_faded = -1227145066, // scene_level_faded -1227145066
  scene_level_erosion = -244610355, // scene_level_erosion -244610355
  scene_level_movingIn3 = 1139636029, // scene_level_movingIn3 1139636029
  scene_level_movingOut3 = -1806869881, // scene_level_movingOut3 -1806869881
  scene_level_fight = -1813049142, // scene_level_fight -1813049142
  scene_level_memories = 831023734, // scene_level_memories 831023734
  scene_level_inspiration = -1018285274, // scene_level_inspiration -1018285274
  scene_level_wakeUp = 86733730, // scene_level_wakeUp 86733730
  scene_level_moveOn = 1400310691, // scene_level_moveOn 1400310691
}
