/*
 * Drives one guard's aiming. AimAtPlayer starts a 2.5-second coroutine that plays the charge
 * particles and feeds the Animator an aim value from the direction to the tagged player. Shoot or
 * Die cut it short and stop the particles; Die also clears the Aiming flag.
 */
using UnityEngine;
using System.Collections;

public class Gen4GuardScript : MonoBehaviour {
    private Transform player;
    private Transform myTrans;
    private ParticleSystem chargeShot;
    private Animator myAnim;

	void Start () {
        // player stays null if no object is tagged Player at Start, and AimingForShot then cannot
        // read a position.
        GameObject play = GameObject.FindGameObjectWithTag("Player");
        myAnim = this.GetComponent<Animator>();
        if (play)
        {
            player = play.transform;
        }
        myTrans = this.transform;
        chargeShot = this.transform.FindChild("RobotPelvis/RobotSpine1/RobotSpine2/RobotSpine3/RobotSpine4/RobotRibcage/RobotRCollarbone/RobotRUpperarm/RobotRForearm/RobotRPalm/GuardChargeShot").particleSystem;
	}

    public void AimAtPlayer()
    {
        // Started by name so the string-based StopCoroutine calls in Die and Shoot can stop it.
        StartCoroutine("AimingForShot");
    }

    public void Die()
    {
        StopCoroutine("AimingForShot");
        chargeShot.Stop();
        myAnim.SetBool("Aiming", false);
    }

    public void Shoot()
    {
        StopCoroutine("AimingForShot");
        chargeShot.Stop();
    }

    IEnumerator AimingForShot()
    {
        chargeShot.Play();
        myAnim.SetBool("Aiming", true);
        float t = 0f;
        while (t < 2.5f)
        {
            Vector3 difference = player.position - myTrans.position;
            // Angle in degrees from -180 to 180, measured from +x.
            float angle = Mathf.Atan2(difference.y, difference.x) * (180 / Mathf.PI);

            // Abs/180 maps the angle to 0..1: 0 with the player straight right, 1 straight left,
            // and 0.5 straight above or below. E.g. a difference of (0, 5) gives 90 degrees, so
            // 0.5.
            myAnim.SetFloat("AimValue", Mathf.Abs(angle) / 180);
            t += Time.deltaTime;
            // Waits one frame per iteration.
            yield return false;
        }
        myAnim.SetBool("Aiming", false);
    }
}
