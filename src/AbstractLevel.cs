using System;
using UnityEngine;

public abstract class AbstractLevel : AbstractMonoBehaviour
{
    public LevelManagerLevel LevelInfo { get; private set; }

    public event Action<AbstractLevel> OnLevelResetEvent;

    protected override void Awake()
    {
        base.Awake();

        LevelInfo = LevelManager.Instance.GetLevelInfoByScene(SceneUtility.GetActiveSceneID());
        LevelManager.OnLevelAwake(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        LevelManager.OnLevelDestroyed(this);
    }

    public void CompleteLevel()
    {
        LevelManager.OnLevelComplete(this);
        PlayerData.Data.SetLevelComplete(LevelInfo.LevelID);

        MenuScene.LastLevelScene = LevelInfo.SceneID;

        // The menu opens on the chapter select, which animates the completion it reads from
        // LevelManager.CompletedLevel; the last playable level leads to the credits instead.
        if (LevelManager.Instance.GetLastPlayableLevel() == LevelInfo)
        {
            SceneLoader.LoadScene(Scenes.scene_end_credits);
        }
        else
        {
            MenuScene.StartOnChapters = true;
            SceneLoader.LoadScene(Scenes.scene_menu);
        }
    }
}
