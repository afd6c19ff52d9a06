/*
 * Lights or unlights an icon's outline and remembers the last icon set, so StopHighLightTask can
 * turn that one off.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

public class IconMenuControllerComponent : SceneComponent
{
    private GameObject _highLightIcon;

    [AddListenerEvent]
    private void SetHighLightTask(GameObject icon, bool state)
    {
        icon.GetComponent<MeshOutline>().enabled = state;
        _highLightIcon = icon;
    }

    [AddListenerEvent]
    private void StopHighLightTask()
    {
        // The bool conversion skips the call when no icon has been set yet.
        if (_highLightIcon) SetHighLightTask(_highLightIcon, false);
    }
}
