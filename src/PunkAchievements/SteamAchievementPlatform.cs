/*
 * Achievement platform on Steamworks: each achievement is addressed by its enum name, and each
 * write is followed by StoreStats to upload the change.
 */
using System;
using Steamworks;

namespace PunkAchievements
{
  public class SteamAchievementPlatform : IAchievementPlatform
  {
    public bool Setup()
    {
      // Needs Steam initialised and the current-stats request sent; if either fails the platform
      // reports itself unavailable.
      return SteamManager.Initialized && SteamUserStats.RequestCurrentStats();
    }

    public void SetAchievement( Achievement.ID id )
    {
      SteamUserStats.SetAchievement( id.ToString() );
      SteamUserStats.StoreStats();
    }

    // Steam achievements here have no progress to track.
    public void TrackAchievement( Achievement.ID id, int currentProgress, int maxProgress )
    {
    }

    public bool UpdatesTracking()
    {
      return false;
    }

    public bool IsAchievementComplete( Achievement.ID id, out bool isComplete )
    {
      // The return value says whether the lookup succeeded; the unlock state comes back through
      // isComplete.
      return SteamUserStats.GetAchievement( id.ToString(), out isComplete );
    }

    public void ClearAchievementProgress( Achievement.ID id )
    {
      SteamUserStats.ClearAchievement( id.ToString() );
      SteamUserStats.StoreStats();
    }

    public void ForceClearAchievements()
    {
      // Clears every ID in the enum, then uploads once for all of them.
      foreach ( Achievement.ID id in Enum.GetValues( typeof( Achievement.ID ) ) )
        SteamUserStats.ClearAchievement( id.ToString() );
      SteamUserStats.StoreStats();
    }
  }
}
