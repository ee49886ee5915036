/*
 * Uses the same rolling letter buffer, six characters long, to turn off exhibition mode when the
 * last six clicks match REQUIRED_INPUT.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuPanelHomeDebugCorners : AbstractMonoBehaviour
{
    private string _input;
    private static readonly string REQUIRED_INPUT = "aacaab";

    protected override void Awake()
    {
        base.Awake();

        _input = "";
    }

    public void OnLetterClicked(string letter)
    {
        List<char> all = new List<char>(_input);
        all.Add(letter[0]);

        // Keeps only the latest six characters, so a match can end anywhere in a longer run of
        // clicks.
        while (all.Count > REQUIRED_INPUT.Length)
        {
            all.RemoveAt(0);
        }

        _input = new string(all.ToArray());

        Debug.Log($"[MenuPanelHomeDebugCorners] Letter clicked!\r\nCurrent String: {_input}");

        if (_input == REQUIRED_INPUT)
        {
            DisableExhibitionMode();
        }
    }

    private void DisableExhibitionMode()
    {
        // Only changes and logs anything when the mode is on, so repeating the sequence has no
        // further effect.
        if (PlayerData.Data.ExhibitionModeActive)
        {
            PlayerData.Data.ExhibitionModeActive = false;
            Debug.Log("Exhibition mode disabled");
        }
    }
}
