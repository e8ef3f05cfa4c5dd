/*
 * Holds a CinematicLights reference that other code sets and reads.
 */
using UnityEngine;

public class LightController : MonoBehaviour
{
    CinematicLights currentController;
    public CinematicLights CurrentController
    {
        get { return currentController; }
        set { currentController = value; }
    }
}
