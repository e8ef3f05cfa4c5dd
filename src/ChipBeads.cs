/*
 * A single bead that flies from the spot where the chip spawned it to one fixed piece of a UI gem
 * sprite, along a randomized Bezier curve. Chip calls Constructor right after instantiating the
 * bead, and Update depends on the references set there. A countdown value drives the position,
 * rotation and colour each frame. When it reaches zero, the bead stops its particles and reports
 * to the chip through Collect. The bead is destroyed only later, when the chip fires the delegate
 * it joined.
 */
using UnityEngine;

public class ChipBeads : MonoBehaviour {

    private Color col1 = Color.white;
    private Color col2;
    private float timeToTarget = 2;
    private Transform myTransform;
    private ParticleSystem part;
    public BezierPoint tangents;

    private Vector3 startPos;
    private Vector3 endPos;
    private Quaternion startRot;
    private Quaternion endRot;
    private Chip myChip;

	private float lerp;

    private tk2dSprite mySprite;

    public void Constructor(Color gemColor, float targetTime, int sectionNumber, int gemNumber, Chip caller) {
        col2 = gemColor;
        timeToTarget = targetTime;
        myChip = caller;

        part = particleSystem;
        myTransform = transform;
        // Places the bead at the first point returned by the UI's WorldToUICameraLocal, so
        // startPos below is taken after that conversion.
        myTransform.position = GameStats.stats.UI.WorldToUICameraLocal(myTransform, Vector3.zero)[0];

        // gemNumber is the chip's slot number and selects which UI gem sprite the bead flies to.
        Transform gemCenter = GameStats.stats.UI.transform.FindChild("UICamera/Anchor (UpperLeft)/Chip Asset/Gems/ChipSprite" + gemNumber.ToString());

        startPos = myTransform.localPosition;
        startPos.z = 0;
        startRot = myTransform.rotation;

        mySprite = GetComponentInChildren<tk2dSprite>();
        // sectionNumber from 1 to 8 chooses the sprite piece, the flips and the target offset in
        // the gem's local space. Cases 6 and 7 also turn the end rotation by an extra 90 degrees
        // around z.
        switch (sectionNumber) {
            case 1:
                mySprite.SetSprite("SECTION2");
                mySprite.FlipX = true;
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(-0.125f, 0.078125f));
                endRot = gemCenter.rotation;
                break;
            case 2:
                mySprite.SetSprite("SECTION1");
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(-0.03125f, 0.078125f));
                endRot = gemCenter.rotation;
                break;
            case 3:
                mySprite.SetSprite("SECTION1");
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(0.046875f, 0.078125f));
                endRot = gemCenter.rotation;
                break;
            case 4:
                mySprite.SetSprite("SECTION2");
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(0.140625f, 0.078125f));
                endRot = gemCenter.rotation;
                break;

            case 5:
                mySprite.SetSprite("SECTION3");
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(0.046875f, -0.046875f));
                endRot = gemCenter.rotation;
                break;
            case 6:
                mySprite.SetSprite("SECTION3");
                mySprite.FlipX = true;
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(0.09375f, 0f));
                endRot = Quaternion.Euler(0f, 0f, gemCenter.rotation.eulerAngles.z + 90);
                break;
            case 7:
                mySprite.SetSprite("SECTION3");
                mySprite.FlipX = true;
                endPos = gemCenter.TransformPoint(new Vector3(-0.078125f, 0f));
                endRot = Quaternion.Euler(0f, 0f, gemCenter.rotation.eulerAngles.z + 90);
                break;
            case 8:
                mySprite.SetSprite("SECTION3");
                mySprite.FlipX = true;
                mySprite.FlipY = true;
                endPos = gemCenter.TransformPoint(new Vector3(-0.03125f, -0.046875f));
                endRot = gemCenter.rotation;
                break;
        }

        // The countdown starts above 1, and the colour term (lerp - 1) * 5 stays at 1 (white)
        // until lerp falls below 1.2, then shifts fully to the gem colour by lerp 1. The flight
        // takes lerp * timeToTarget seconds; for example, 1.5 with a timeToTarget of 2 gives 3
        // seconds.
        lerp = Random.Range(1.2f, 1.7f);

        // Random control offsets in the bead's local space are converted to world points, so each
        // bead curves differently.
        tangents = new BezierPoint(myTransform.TransformPoint(new Vector3(Random.Range(-1f, -3f), Random.Range(-1f, 1f), 0)), myTransform.TransformPoint(new Vector3(Random.Range(0f, 1f), Random.Range(-3f, -5f), 0)));

        // Lets the chip's final Collect destroy all eight beads together.
        myChip.myDelegate += DestroyCall;
	}

    private void Update() {
        part.startColor = Color.Lerp(col2, col1, (lerp - 1f) * 5f);
		mySprite.color = Color.Lerp(col2, col1, (lerp - 1) * 5f);

        myTransform.localPosition = BezierPoint.BezierLerp(endPos, tangents.outTan, startPos, tangents.inTan, lerp);
        // Quaternion.Lerp clamps t, so the rotation holds at startRot while lerp is above 1.
        myTransform.rotation = Quaternion.Lerp(endRot, startRot, lerp);

        // Disabling the component stops Update, so Collect is reached exactly once per bead.
        if (lerp <= 0) {
            enabled = false;
            part.emissionRate = 0;
            myChip.Collect();
        }

        lerp -= Time.deltaTime / timeToTarget;
    }

    void DestroyCall () {
        Destroy(gameObject);
	}
}
