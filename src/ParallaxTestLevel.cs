/*
 * Arrow keys move _testCamera in the XY plane with smoothed velocity, and z stays pinned at -1.
 */
using UnityEngine;

public class ParallaxTestLevel : AbstractMonoBehaviour
{
    [SerializeField]
    private Transform _testCamera;

    private Vector2 velocity;

    protected override void Update()
    {
        base.Update();

        Vector2 target = Vector2.zero;
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            target.x -= 1;
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            target.x += 1;
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            target.y += 1;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            target.y -= 1;
        }
        // Velocity eases toward the held direction by LocalDeltaTime * 10 each frame, so key
        // presses ramp in and out instead of snapping.
        velocity = Vector2.Lerp(velocity, target, LocalDeltaTime * 10);

        // At full velocity the camera moves 0.005 units per frame. The step is not scaled by time.
        Vector3 pos = _testCamera.position + (Vector3)velocity * 0.005f;
        pos.z = -1;
        _testCamera.position = pos;
    }
}
