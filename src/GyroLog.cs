/*
 * Turns on the device gyroscope and every frame writes its attitude as Euler angles, gravity, user
 * acceleration and rotation rate into the Text on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GyroLog : AbstractMonoBehaviour
{
    protected override void Start()
    {
        base.Start();
        Input.gyro.enabled = true;
    }

    protected override void Update()
    {
        base.Update();
        var text = GetComponent<Text>();
        text.text = "Attitude "+ Input.gyro.attitude.eulerAngles;
        text.text += "\nGravity "+ Input.gyro.gravity;
        text.text += "\nUser acceleration "+ Input.gyro.userAcceleration;
        text.text += "\nRotation rate "+ Input.gyro.rotationRate;
    }
}
