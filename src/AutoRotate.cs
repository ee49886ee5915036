/*
 * Rotates the object about axis at rotateRate degrees per second, measured from its rotation in
 * Awake.
 */
using UnityEngine;

public class AutoRotate : AbstractMonoBehaviour
{
    public float rotateRate = 1.0f;
    public Vector3 axis = Vector3.forward;
    public float fps = 60f;

    private Vector3 initialRotation;

    void Awake()
    {
        initialRotation = transform.localEulerAngles;
    }
    void Update()
    {
        // Time snaps to 1/fps steps: at 60 fps, 1.234 s becomes 74/60 ≈ 1.2333 s.
        var step = Mathf.Floor(Time.timeSinceLevelLoad * fps) / fps;
        transform.localEulerAngles = initialRotation + axis * rotateRate * step;
    }
}
