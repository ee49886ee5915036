/*
 * Draws an on-screen IMGUI panel on every OnGUI pass. It shows the device name and DPI, then the
 * main values of each touch slot held by the assigned manager. Touches that were not updated this
 * frame are drawn faded. Small helpers keep the group headings, label sizes and separators
 * consistent.
 */
using UnityEngine;

public class TouchInputDebugger : AbstractMonoBehaviour
{
    const float PADDING = 5f;

    [SerializeField]
    TouchInputManager _manager;

    /// <summary>
    /// Turns on Unity's layout pass for OnGUI, which the GUILayout calls in this class rely on.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Debug is generic, needs layout.
        useGUILayout = true;
    }


    void OnGUI()
    {
        // Without an assigned manager only a message is drawn, since every touch slot is read from
        // it.
        if (_manager == null)
        {
            GUILayout.Label("TouchInputManager not found in Scene");
            return;
        }

        // All later layout stays inside a screen-sized area inset by PADDING on each side, e.g.
        // 1910 by 1070 on a 1920 by 1080 screen.
        GUILayout.BeginArea(new Rect(PADDING, PADDING, Screen.width - 2 * PADDING, Screen.height - 2 * PADDING));

        DrawDeviceInfo();
        DrawManagedTouches();

        GUILayout.EndArea();
    }

    void DrawDeviceInfo()
    {
        GUILayout.Label("Device Info");
        GUILayout.Label("Name: " + SystemInfo.deviceName);
        // Shows the raw Screen.dpi next to the manager's DPI value, so the two can be compared.
        GUILayout.Label("DPI: " + Screen.dpi + " (" + TouchInputManager.GetDPI() + ")");

        Separator();
    }

    void DrawManagedTouches()
    {
        for (int i = 0; i < _manager.MaxTouches; i++)
        {
            var touch = _manager.GetTouch(i);
            // Slots that are not active this frame are drawn at 30% alpha. The color is reset at
            // the end of each slot.
            GUI.color = touch.active ? new Color(1, 1, 1, 1.0f) : new Color(1, 1, 1, 0.3f);

            GroupLabel("Input.touches[" + i + "]");
            GUILayout.BeginHorizontal();
            {
                PropertyLabel("finger ID", touch.fingerId);
                PropertyLabel("tap count", touch.tapCount);
                PropertyLabel("phase", "TouchPhase." + touch.phase);
                PropertyLabel("type:", "TouchType." + touch.type);
                PropertyLabel("drag state", touch.dragState);
                PropertyLabel("long press state", touch.longPressState);
            }
            GUILayout.EndHorizontal();

            GroupLabel("Time");
            // The negative space takes back the gap GroupLabel adds, pulling each value row up
            // under its heading.
            GUILayout.Space(-10);
            GUILayout.BeginHorizontal();
            {
                PropertyLabel("start", touch.startTime);
                PropertyLabel("end", touch.endTime);
                PropertyLabel("lifetime", touch.lifetime);
            }
            GUILayout.EndHorizontal();

            GroupLabel("Position");
            GUILayout.Space(-10);
            GUILayout.BeginHorizontal();
            {
                PropertyLabel("start", touch.startPosition);
                PropertyLabel("current", touch.position);
                PropertyLabel("delta", touch.deltaPosition);
                PropertyLabel("lifetime distance", touch.lifetimeDistance);
                PropertyLabel("lifetime delta", touch.lifetimeDeltaPosition);
            }
            GUILayout.EndHorizontal();

            GroupLabel("Pressure");
            GUILayout.Space(-10);
            GUILayout.BeginHorizontal();
            {
                PropertyLabel("current", touch.pressure);
                PropertyLabel("max", touch.maximumPossiblePressure);
            }
            GUILayout.EndHorizontal();

            GroupLabel("Angles");
            GUILayout.Space(-10);
            GUILayout.BeginHorizontal();
            {
                PropertyLabel("azimuth", touch.azimuthAngle);
                PropertyLabel("altitude", touch.altitudeAngle);
            }
            GUILayout.EndHorizontal();

            GroupLabel("Radius");
            GUILayout.Space(-10);
            GUILayout.BeginHorizontal();
            {
                PropertyLabel("current", touch.radius);
                PropertyLabel("variance", touch.radiusVariance);
            }
            GUILayout.EndHorizontal();

            Separator();

            GUI.color = GUI.contentColor;
        }
    }

    void GroupLabel(string text)
    {
        GUILayout.Space(10);
        GUILayout.Label(text, GUILayout.ExpandHeight(false));
    }

    void PropertyLabel(string name, object value)
    {
        // Name and value sit on two lines, with the width held between 100 and 250 pixels so a row
        // of several labels fits side by side.
        GUILayout.Label(name + ":\r\n" + value.ToString(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false), GUILayout.MinWidth(100), GUILayout.MaxWidth(250));
    }

    void Separator()
    {
        GUILayout.Space(10);
        // An empty box 10 pixels high, with 10 pixels of space on each side, serves as a visible
        // rule between sections.
        GUILayout.Box("", GUILayout.Height(10));
        GUILayout.Space(10);
    }
}
