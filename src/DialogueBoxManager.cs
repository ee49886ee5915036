/*
 * Opens and dismisses dialogue boxes through the single DialogueBoxUI, first instantiating its
 * prefab from Resources when no instance is registered.
 */
using Systems.DialogueBox;
using UnityEngine;

public static class DialogueBoxManager
{
    private static void ValidateUI()
    {
        // Both entry points call this first and then read DialogueBoxUI.Instance, so the prefab is
        // expected to register it when instantiated.
        if (DialogueBoxUI.Instance == null)
            MonoBehaviour.Instantiate(Resources.Load<DialogueBoxUI>("UI/DialogueBoxUI"));
    }

    public static DialogueBox ShowDialogueBox(DialogueBox.SetupProperties setupProperties, params DialogueBoxButton.SetupProperties[] buttonProperties)
    {
        ValidateUI();
        return DialogueBoxUI.Instance.CreateDialogueBox(setupProperties, buttonProperties);
    }

    public static void DismissAll()
    {
        ValidateUI();
        DialogueBoxUI.Instance.DismissAll();
    }
}
