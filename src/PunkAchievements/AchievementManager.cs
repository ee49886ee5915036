/*
 * Lazily created singleton that records unlocked achievements in memory and hands them to a
 * Steam-backed platform only when SaveAchievementsOnPlatform runs. _achieved stops an id from
 * being queued twice, and _unsaved holds ids waiting for the next save.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PunkAchievements
{
  public class AchievementManager
  {
    private static AchievementManager _instance;

    private readonly IAchievementPlatform _platform;
    private readonly HashSet<Achievement.ID> _achieved = new HashSet<Achievement.ID>();
    private readonly List<Achievement.ID> _unsaved = new List<Achievement.ID>();

    public static AchievementManager Instance
    {
      get
      {
        if ( _instance == null )
          _instance = new AchievementManager();
        return _instance;
      }
    }

    private AchievementManager()
    {
      _platform = new SteamAchievementPlatform();
      // When setup fails the platform is dropped; unlocks are still recorded and queued, but saves
      // then return early and leave the queue as it is.
      if ( !_platform.Setup() )
      {
        Debug.LogWarning( "[AchievementManager] Achievement platform unavailable" );
        _platform = null;
      }
    }

    // Records the achievement once; it goes to the platform with the next save.
    public void SetAchievement( Achievement.ID id )
    {
      if ( !_achieved.Add( id ) )
        return;

      Debug.Log( "[AchievementManager] Achievement unlocked: " + id );
      _unsaved.Add( id );
    }

    public void SaveAchievementsOnPlatform()
    {
      if ( _platform == null )
        return;

      // Each queued id goes to the platform, then the queue is emptied so it is not sent again.
      foreach ( Achievement.ID id in _unsaved )
        _platform.SetAchievement( id );
      _unsaved.Clear();
    }

    public void ForceClearAchievements()
    {
      // Emptying _achieved lets each id unlock and queue again.
      _achieved.Clear();
      _unsaved.Clear();
      _platform?.ForceClearAchievements();
    }
  }
}
