/*
 * Copies the ambientLight field into the global RenderSettings every LateUpdate, after Update has
 * run, so changes made to the field during a frame reach the scene that same frame.
 */
using UnityEngine;

public class AnimateRenderSettings : MonoBehaviour {

    public Color ambientLight;

    void LateUpdate ()
    {
        RenderSettings.ambientLight = ambientLight;
	}
}
