/*
 * Copies inspector-set values onto this renderer's material every LateUpdate, so animation can
 * drive them. Start checks which shader properties exist and combines the matching setters into
 * one delegate. If neither property exists, the component disables itself.
 */
using UnityEngine;

public class AnimateMaterialProperties : MonoBehaviour
{
    Material mat;
    System.Action UpdateProperties;

    public Color mainColour;
    [Range(0, 1)]
    public float hue, saturation, value;

    void Start()
    {
        // renderer.material gives this renderer its own material instance, so the writes below do
        // not change other objects that share the material.
        mat = renderer.material;

        if (mat.HasProperty("_MainColor"))
            UpdateProperties += ColorChange;
        if (mat.HasProperty("_Hue"))
            UpdateProperties += HSVChange;

        // Neither property was found, so there is nothing to update. Disabling the component also
        // keeps LateUpdate from calling a null delegate.
        if (UpdateProperties == null)
            enabled = false;
    }

    void LateUpdate()
    {
        UpdateProperties();
    }

    void ColorChange()
    {
        mat.SetColor("_MainColor", mainColour);
    }

    void HSVChange()
    {
        mat.SetFloat("_Hue", hue);
        mat.SetFloat("_Saturation", saturation);
        mat.SetFloat("_Value", value);
    }
}
