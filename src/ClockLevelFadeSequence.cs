/*
 * Splits the 0..1 timeline into equal segments, one per fade group in order, and crossfades
 * neighbouring groups around each segment boundary as the camera moves. Each Update first sets
 * every group to 0, then sets the alpha of the computed centre group and its direct neighbours.
 * The flags decide whether the first group fades in and the last fades out, or stay fully visible.
 * The gizmos mark each boundary and its crossfade span.
 */
using UnityEngine;

[ExecuteInEditMode]
[SelectionBase]
public class ClockLevelFadeSequence : AbstractClockLevelTimelineReactor
{
    [Header("Groups")]
    [SerializeField]
    private ClockLevelFadeGroup[] _fadeGroups;

    [Header("Fading")]
    [SerializeField]
    [Tooltip("The distance two groups will fade into each other from, measured as a percentage of the length of one sequence")]
    [Range(0, 0.5f)]
    private float _crossfadeDistance = 0.25f;

    [SerializeField]
    [Space(5)]
    [Tooltip("If false, first group will enter the frame fully visible")]
    private bool _fadeInFirst;

    [SerializeField]
    [Tooltip("If false, last group will leave the frame fully visible")]
    private bool _fadeOutLast;

    //--------------------------------------
    // PRIVATE AND PROTECTED METHODS
    //--------------------------------------

    protected override void Update()
    {
        base.Update();

        if (Camera == null)
        {
            return;
        }

        Set();
    }

    private void Set()
    {
        // Example: 4 groups with _crossfadeDistance 0.25 give seqLength 0.25 and halfFade 0.03125,
        // so the boundary at 0.25 fades over 0.21875 to 0.28125.
        float seqLength = 1.0f / _fadeGroups.Length;
        float halfFade = seqLength * _crossfadeDistance * 0.5f;
        // Mathf.Lerp clamps, so the index stays within 0..n-1. With 4 groups, t 0.5 gives 1.5,
        // truncated to 1, so groups 0 to 2 are evaluated.
        int centerGroupIndex = (int)Mathf.Lerp(0, _fadeGroups.Length - 1, TimelineValue);

        for (int i = 0; i < _fadeGroups.Length; i++)
        {
            if (_fadeGroups[i] != null)
            {
                // Resetting first hides groups outside the evaluated window. ClockLevelFadeGroup
                // compares only the final value per frame, so setting 0 and then 1 causes no extra
                // material writes.
                _fadeGroups[i].Alpha = 0;
            }
        }

        for (int i = 0; i < _fadeGroups.Length; i++)
        {
            if (i < centerGroupIndex - 1 || i > centerGroupIndex + 1)
            {
                continue;
            }

            var group = _fadeGroups[i];
            if (group == null)
            {
                Debug.LogError("[ClockLevelFadeSequence] ClockLevelFadeGroup[" + i + "] is null, skipping", gameObject);
                continue;
            }

            // Group i owns [i/n, (i+1)/n]. Its fade-in straddles the lower edge and its fade-out
            // the upper edge, each halfFade wide on both sides.
            MinMax range = new MinMax(seqLength * i, seqLength * (i + 1));
            MinMax fadeInRange = new MinMax(range.min - halfFade, range.min + halfFade);
            MinMax fadeOutRange = new MinMax(range.max - halfFade, range.max + halfFade);

            // With the flag false, group 0 holds alpha 1 before its fade-in instead of 0.
            // lastAlpha does the same for the last group after its fade-out.
            float firstAlpha = i == 0 && !_fadeInFirst ? 1 : 0;
            float lastAlpha = i == _fadeGroups.Length - 1 && !_fadeOutLast ? 1 : 0;

            if (TimelineValue < fadeInRange.min)
            {
                group.Alpha = firstAlpha;
            }
            else if (TimelineValue > fadeOutRange.max)
            {
                group.Alpha = lastAlpha;
            }
            else if (fadeInRange.Contains(TimelineValue))
            {
                // The fade-out of group i-1 and the fade-in of group i share the same span, so the
                // two groups crossfade across the boundary.
                group.Alpha = Mathf.Lerp(firstAlpha, 1, fadeInRange.GetPercentage(TimelineValue));
            }
            else if (fadeOutRange.Contains(TimelineValue))
            {
                group.Alpha = Mathf.Lerp(1, lastAlpha, fadeOutRange.GetPercentage(TimelineValue));
            }
            else
            {
                group.Alpha = 1;
            }
        }
    }

    protected override void DrawGizmos(float alpha)
    {
        base.DrawGizmos(alpha);

        if (Camera == null)
            return;

        Vector3 horOffset = new Vector3(FrustumHeight, 0, 0);
        Vector3 start = Position - horOffset * _startDistance;
        Vector3 end = Position + horOffset * _endDistance;

        float seqLength = 1.0f / _fadeGroups.Length;
        float halfFade = seqLength * _crossfadeDistance * 0.5f;
        // Visits all n+1 boundaries, including both ends. End boundaries are drawn only when their
        // group actually fades there, as in Set.
        for (int i = 0; i <= _fadeGroups.Length; i++)
        {
            if (i == 0 && !_fadeInFirst || i == _fadeGroups.Length && !_fadeOutLast)
            {
                continue;
            }

            Vector3 center = Vector3.Lerp(start, end, seqLength * i);
            // LerpUnclamped lets fade marks at the outer boundaries go past start and end, where
            // Lerp would pin them.
            Vector3 fadeInStart = Vector3.LerpUnclamped(start, end, seqLength * i - halfFade);
            Vector3 fadeInEnd = Vector3.LerpUnclamped(start, end, seqLength * i + halfFade);

            Gizmos.color = Color.red * new Color(1, 1, 1, alpha);
            Gizmos.DrawLine(center + Vector3.up, center + Vector3.down);
            Gizmos.color = Color.red * new Color(1, 1, 1, alpha * 0.5f);
            GizmosPlus.DrawLineDotted(fadeInStart + Vector3.up, fadeInStart + Vector3.down, 0.01f, 0.25f);
            GizmosPlus.DrawLineDotted(fadeInEnd + Vector3.up, fadeInEnd + Vector3.down, 0.01f, 0.25f);

            Gizmos.color = Color.yellow * new Color(1, 1, 1, alpha);
            // The yellow lines form an X: the rising line is group i fading in and the falling
            // line is group i-1 fading out.
            if (i < _fadeGroups.Length)
            {
                Gizmos.DrawLine(fadeInStart + Vector3.down, fadeInEnd + Vector3.up);
            }
            if (i > 0)
            {
                Gizmos.DrawLine(fadeInStart + Vector3.up, fadeInEnd + Vector3.down);
            }
        }
    }
}
