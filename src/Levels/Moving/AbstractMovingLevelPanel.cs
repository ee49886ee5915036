namespace Levels.Moving {

    /// <summary>
    /// This is the base level panel for the move levels
    /// </summary>
    [UnityEngine.RequireComponent(typeof(ContentNode))]
    public abstract class AbstractMovingLevelPanel : AbstractMonoBehaviour {
        protected ContentNode _contentNode { get; private set; }

        protected bool _isStarted { get; private set; }

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Awake() {
            base.Awake();
            this._isStarted = false;
            this._contentNode = this.GetComponent<ContentNode>();
            this._contentNode.OnStartEvent += this.OnPanelStart;
        }

        /// <summary>
        /// Called when panel starts
        /// </summary>
        protected virtual void OnPanelStart() {
            this._isStarted = true;
        }
    }
}
