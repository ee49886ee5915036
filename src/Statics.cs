/*
 * Shared enums for collision phases, debug settings and colour names, plus string constants for
 * studio social accounts, websites, contact and an Android store listing.
 */
using UnityEngine;

public enum CollisionPhase
{
  Enter, Stay, Exit
}

public enum DebugSetting
{
  ForceDisableAssetBundles,

  /// <summary>
  /// Keep this member last: its value equals the number of settings above it, currently one.
  /// </summary>
  Count
}

/// <summary>
/// Members are lower-case, so ToString() gives each colour name as written, ready to insert into
/// text.
/// </summary>
public enum StringColor
{
  aqua,
  black,
  blue,
  brown,
  cyan,
  darkblue,
  fuchsia,
  green,
  grey,
  lightblue,
  lime,
  magenta,
  maroon,
  navy,
  olive,
  purple,
  red,
  silver,
  teal,
  white,
  yellow,
}

public static class MountainsStatics
{
  public const string USERNAME_FACEBOOK = "examplestudiogames";
  public const string USERNAME_TWITTER = "examplestudiogames";
  public const string USERNAME_INSTAGRAM = "examplestudiogames";
  public const string URL_WEBSITE_MOUNTAINS = "http://studio.example/";
  public const string URL_WEBSITE_MOUNTAINS_BLOG = "https://medium.com/example-studio-log";
  public const string URL_PRIVACY_POLICY = "http://studio.example/";
  public const string URL_SOCIAL_FACEBOOK = "http://www.facebook.com/examplestudiogames";
  public const string URL_SOCIAL_TWITTER = "http://twitter.com/examplestudiogames";
  public const string URL_SOCIAL_INSTAGRAM = "http://www.instagram.com/examplestudiogames";
  public const string MAILTO = "mailto:contact@studio.example";
  
  public const string URL_WEBSITE_GAME_FLORENCE = "http://game.example/";
  /// <summary>
  /// The store URL below embeds this same package id.
  /// </summary>
  public const string APP_ID_FLORENCE_ANDROID = "com.examplestudio.renmelor";
  public const string URL_FLORENCE_ANDROID_STORE = "http://play.google.com/store/apps/details?id=com.examplestudio.renmelor";

  public const string PUBLISHER_URL_WEBSITE_DALDENIX = "http://publisher.example/interactive";
}
