/*
 * Saves a PNG screenshot whenever the keypad multiply key is pressed.
 */
using UnityEngine;
using System.IO;
using System;

public class CustomScreenshot : AbstractMonoBehaviour
{
    protected override void Update()
    {
        base.Update();
        CheckScreenshot();
    }

    private void CheckScreenshot()
    {
        if (Input.GetKeyDown(KeyCode.KeypadMultiply))
        {
            // Goes up two levels from the data folder's parent, then into Images/Screenshots,
            // creating that folder if needed.
            string path = Directory.GetParent(Application.dataPath).Parent.Parent + "/Images/Screenshots/";
            Directory.CreateDirectory(path);

            // The file name carries the date and the time to the millisecond, so presses in quick
            // succession get distinct files.
            path += DateTime.Now.ToString("yyyy.MM.dd") + "[" + DateTime.Now.ToString("HH.mm.ss.fff") + "]" + ".png";
            ScreenCapture.CaptureScreenshot(path, 1);
            Debug.Log("[GameCore] Screenshot captured!\n\r" + path);
        }
    }
}
