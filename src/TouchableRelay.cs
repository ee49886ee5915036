/*
 * Makes another Touchable handle the input on this relay's GameObject by registering this
 * GameObject under the target in Touchable's shared table.
 */
using UnityEngine;

public sealed class TouchableRelay : AbstractMonoBehaviour 
{
    [SerializeField]
    private Touchable _target = null;

    public Touchable Target
    {
        get { return this._target; }
        set { this.UpdateTarget(value); }
    }

    protected override void Start()
    {
        base.Start();

        if (Target != null)
        {
            Touchable.RegisterRelay(this);
        }
    }

    /// <summary>
    /// Setting the same target does nothing. Otherwise the old entry is removed, and a new one is
    /// added only when the new target is non-null.
    /// </summary>
    private void UpdateTarget(Touchable newTarget)
    {
        if (newTarget == this.Target)
        {
            return;
        }

        if (Target != null) { Touchable.UnregisterRelay(this); }
        this._target = newTarget;
        if (newTarget != null) { Touchable.RegisterRelay(this); }
    }
}
