/*
 * Watches a sequence of clicked letters and loads the debug scene when the most recent ones spell
 * REQUIRED_INPUT. Each click appends one character to a rolling buffer that keeps only as many
 * characters as REQUIRED_INPUT has. So a match depends only on the last ten letters, and earlier
 * wrong letters never block it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuPanelHomeDebug : AbstractMonoBehaviour
{
    private string _input;
    private static readonly string REQUIRED_INPUT = "freecoffee";

    protected override void Awake()
    {
        base.Awake();

        _input = "";
    }

    protected override void Update()
    {
        base.Update();
    }

    public void OnLetterClicked(string letter)
    {
        List<char> all = new List<char>(_input);
        // Only the first character of the argument is used, so the string must be non-empty.
        all.Add(letter[0]);

        // Drops the oldest characters. With a full buffer, the eleventh click removes the first
        // letter and keeps the newest ten.
        while (all.Count > REQUIRED_INPUT.Length)
        {
            all.RemoveAt(0);
        }

        _input = new string(all.ToArray());

        Debug.Log($"[MenuPanelHomeDebug] Letter clicked!\r\nCurrent String: {_input}");

        // Any later click that keeps the last ten letters matching will trigger the load again.
        if (_input == REQUIRED_INPUT)
        {
            GoToDebugScene();
        }
    }

    private void GoToDebugScene()
    {
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));
        Debug.LogWarning("FREE COFFEE FOR EVERYONE!\r\nFREE COFFEE FOR EVERYONE!".Colored(MoreColors.Yellow));

        // The scene load follows the warnings directly, with no loading-screen settings applied.
        SceneLoader.LoadScene(Scenes.scene_debug);
    }
}
