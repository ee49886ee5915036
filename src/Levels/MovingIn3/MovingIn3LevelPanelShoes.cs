namespace Levels.MovingIn3 {
    using PunkAchievements;
    using UnityEngine;

    /// <summary>
    /// This is the shoe panel logic for MovingIn3
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn3LevelPanelShoes : AbstractMovingIn3LevelItemsPanel {
    }
}
