/*
 * Checks each frame whether this object's collider lies inside the main camera's view. It tells
 * the HatCamUiObject to turn off when the object is visible and on when it is not. HideHatCam and
 * player death pause this checking, and ShowHatCam resumes it. Awake also sets the hat camera's
 * background colour from the current generation number.
 */
using UnityEngine;

public class HatCam : MonoBehaviour
{
    private Camera cam;
    private Plane[] planes;
    private HatCamUiObject hatCamUi;
    private PlayerMechanics playerMechanics;

    private Camera hatCam;
    private bool checkIfOffScreen = true;

    void Awake()
    {
        hatCam = GameObject.FindGameObjectWithTag("HatCam").camera;
        hatCamUi = GameStats.stats.UI.GetComponentInChildren<HatCamUiObject>();

        // In "MuralRoom" the hat camera and this component are turned off so Update never runs,
        // but the rest of Awake still runs.
        if (Application.loadedLevelName == "MuralRoom")
        {
            hatCam.gameObject.SetActive(false);
            enabled = false;
        }

        cam = Camera.main;
        playerMechanics = GameObject.FindWithTag("Player").GetComponent<PlayerMechanics>();
        // OnDestroy removes this with a new delegate for the same method and target, which
        // compares equal, so the removal works.
        playerMechanics.DeathDelegate += new System.Action(OnPlayerDeath);

        SetCameraBackground();

    }

    void Update()
    {
        if (!checkIfOffScreen)
        {
            return;
        }

        if (IsHatVisibleOnMainCam())
        {
            hatCamUi.SetTargetState(HatCamUiObject.HatCamStates.Off);
        }
        else
        {
            hatCamUi.SetTargetState(HatCamUiObject.HatCamStates.On);
        }
    }

    bool IsHatVisibleOnMainCam()
    {
        // Planes are recomputed on every call because the main camera can move between frames.
        planes = GeometryUtility.CalculateFrustumPlanes(cam);
        // Partial overlap counts as visible.
        return GeometryUtility.TestPlanesAABB(planes, collider.bounds);
    }
        
    public void HideHatCam()
    {
        checkIfOffScreen = false;
        if (!IsHatVisibleOnMainCam())
        {
            hatCamUi.SetTargetState(HatCamUiObject.HatCamStates.Off);
        }
    }

    public void ShowHatCam()
    {
        checkIfOffScreen = true;
        if (!IsHatVisibleOnMainCam())
        {
            hatCamUi.SetTargetState(HatCamUiObject.HatCamStates.On);
        }
    }

    void SetCameraBackground()
    {
        // Generation 1 and 2 have their own colours, with one level in generation 2 getting a
        // separate one; any other value uses the last colour.
        int level = GameStats.stats.GenInt;
        if (level == 1)
        {
            hatCam.backgroundColor = new Color32(36, 36, 47, 255);
        }
        else if (level == 2)
        {
            if (Application.loadedLevelName == "Gen2Core1")
            {
                hatCam.backgroundColor = new Color32(0, 214, 171, 255);
            }
            else
            {
                hatCam.backgroundColor = new Color32(14, 49, 68, 255);
            }
        }
        else
        {
            hatCam.backgroundColor = new Color32(104, 254, 254, 255);
        }
    }

    void OnPlayerDeath()
    {
        hatCamUi.SetTargetState(HatCamUiObject.HatCamStates.Off);
        checkIfOffScreen = false;
    }

    void OnDestroy()
    {
        hatCamUi.SetTargetState(HatCamUiObject.HatCamStates.Off);
        playerMechanics.DeathDelegate -= new System.Action(OnPlayerDeath);
    }
}
