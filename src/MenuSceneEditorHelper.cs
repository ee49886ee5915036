/*
 * An edit-mode component with nothing beyond what AbstractMonoBehaviour gives it.
 */
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MenuSceneEditorHelper : AbstractMonoBehaviour
{
}
