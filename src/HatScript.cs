/*
 * Snapshots the main camera's settings and the static lerp and light values, and optionally
 * restores them when Delete destroys the object. While a magic platform is set, FixedUpdate pulls
 * the object toward it. ClearPlatforms drops that platform when given its parent. HatTrapped
 * checks two overlapping spheres for colliders tagged as hat traps.
 */
using UnityEngine;
using System;

public class HatScript : MonoBehaviour
{
    public Vector3 camView;
    private float minSpeed;
    private float maxSpeed;
    private float zoom;
    public float zoomSpeed;
    public bool follow;
    private bool follow_Y;
    private bool floorLocked;

    private CameraBounds bounds;

    private float[] storedValues;
    private float[] storedLightIntensities;
    public bool storedCameraDetails;

    private Transform magicPlatform;

    void FixedUpdate()
    {
        if (magicPlatform)
        {
            // The step is at most 0.3 units per physics step; with a 0.02 second fixed step that
            // is up to 15 units per second.
            transform.position = Vector3.MoveTowards(transform.position, magicPlatform.position, 0.3f);
        }
    }

    public void MagicPlatform(Transform magicPlat)
    {
        magicPlatform = magicPlat;
    }



    public void StoreCameraView()
    {
        Cam camScript = Camera.main.GetComponent<Cam>();
        if (camScript)
        {
            camScript.StoreCameraView(out camView, out minSpeed, out maxSpeed, out zoom, out zoomSpeed,
                                       out follow, out follow_Y, out bounds);
            // Delete pushes camera settings back only when this flag shows they were captured.
            storedCameraDetails = true;
        }
    }

    public void StoreLerpValues()
    {
        storedValues = LerpTrigger.ReturnFadesAndRots();
        storedLightIntensities = TriggerLight.ReturnLightIntensities();
    }

    public void FaceHatLeft()
    {
        transform.FindChild("AnimatedSprite").GetComponent<tk2dSprite>().FlipX = true;
    }

    /// <summary>
    /// Camera and lerp values are restored before Destroy, while this object can still be passed as
    /// the camera target.
    /// </summary>
    public void Delete(bool passCameraDetails, bool passLerpValues, PlayerController player)
    {
        if (passCameraDetails && storedCameraDetails)
        {
            Camera.main.GetComponent<Cam>().SetCameraTarget(camView, minSpeed, maxSpeed, zoom, zoomSpeed, follow, follow_Y, bounds, gameObject);
        }

        if (passLerpValues)
        {
            // Each array is null if StoreLerpValues was never called, so it is skipped.
            if (storedValues != null)
            {
                LerpTrigger.SetFadesAndRots(storedValues);
            }

            if (storedLightIntensities != null)
            {
                TriggerLight.SetIntensities(storedLightIntensities);
            }
        }

        Destroy(gameObject);
    }

    public void PlatformMovement(Vector3 movement)
    {
        transform.position += movement;
    }

    public void ClearPlatforms(Transform trans)
    {
        if (!magicPlatform)
        {
            return;
        }

        // The comparison is with the platform's parent, so the caller passes the moving parent
        // object, not the platform itself.
        if (trans == magicPlatform.parent)
        {
            magicPlatform = null;
        }
    }

    public bool HatTrapped()
    {
        Collider[] trapColUp = new Collider[0];
        // The spheres have radius 0.5 and are centred 0.1 and 0.9 below the position, so together
        // they cover from 0.4 above to 1.4 below it. A collider in both spheres appears twice,
        // which changes nothing because the first match returns.
        trapColUp = Physics.OverlapSphere(transform.position + Vector3.up * -0.1f, 0.5f);

        Collider[] trapColDown = new Collider[0];
        trapColDown = Physics.OverlapSphere(transform.position + Vector3.down * 0.9f, 0.5f);

        Collider[] trapCols = new Collider[trapColUp.Length + trapColDown.Length];

        trapColUp.CopyTo(trapCols, 0);
        trapColDown.CopyTo(trapCols, trapColUp.Length);

        if (trapCols.Length > 0)
        {
            for (int i = 0; i < trapCols.Length; i++)
            {
                if (trapCols[i].tag == "HatTrapper" || trapCols[i].tag == "HatTrapperPlatform")
                {
                    return true;
                }
            }
        }

        return false;
    }
}
