/*
 * Contract for an achievement backend covering setup, unlocking, progress tracking, completion
 * queries and clearing, all keyed by Achievement.ID.
 */
using UnityEngine;

namespace PunkAchievements
{
  public interface IAchievementPlatform
  {
    bool Setup();
    void SetAchievement( Achievement.ID id );
    void TrackAchievement( Achievement.ID id, int currentProgress, int maxProgress );
    bool UpdatesTracking();
    bool IsAchievementComplete( Achievement.ID id, out bool isComplete );
    void ClearAchievementProgress( Achievement.ID id );
    void ForceClearAchievements();
  }
}
