/*
 * Runs a scripted reward sequence. A white overlay fades, then the plate and its gem arc to a
 * point above the player while shrinking, and the players play a pickup animation. The camera then
 * pans to a location and back while a dispenser animates, a save flag is written and the object
 * deactivates. Player input stays locked from the start of the coroutine until just before
 * deactivation.
 */
using UnityEngine;
using System.Collections;

public class GoldPlate : MonoBehaviour
{
	public Transform plate;
	private tk2dBaseSprite plateSprite;

	public Transform gem;
	public tk2dBaseSprite gemSprite;

	private tk2dSprite whiteOutSprite;

	public void MoveToPlayer(Vector3 cameraPanLocation)
	{
		gameObject.SetActive(true);

		// ToPlayer reads whiteOutSprite, so it must be found before the coroutine starts.
		whiteOutSprite = transform.FindChild("WhiteOut").GetComponent<tk2dSprite>();

		Transform player = GameObject.FindGameObjectWithTag("Player").transform;

		Vector3 targetPos = GameStats.stats.UI.WorldToUICameraLocal(player, Vector2.up * 0.5f, Vector3.up * 2.5f)[0];

		StartCoroutine(ToPlayer(targetPos, cameraPanLocation));
	}

	private IEnumerator ToPlayer(Vector3 targetPos, Vector3 cameraTargetPos)
	{
		plateSprite = plate.GetComponent<tk2dBaseSprite>();

		Vector3 targetGemPos = new Vector3(targetPos.x, targetPos.y + -0.01175f, targetPos.z);

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        PlayerController[] playerCont = new PlayerController[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            playerCont[i] = players[i].GetComponent<PlayerController>();
            playerCont[i].LockInput(0.1f, true);
        }

		yield return new WaitForSeconds(1);

		float lerp = 1;

		Color spriteCol = whiteOutSprite.color;

		while (lerp > 0)
		{
			// Dividing deltaTime by 2 makes the white-out fade from opaque to clear over about two
			// seconds.
			lerp -= Time.deltaTime / 2;

			spriteCol.a = lerp;
			whiteOutSprite.color = spriteCol;

			yield return false;
		}

		lerp = 0;

		Vector3 startingPos = plate.position;
		Vector3 startingGemPos = gem.position;

		// The control point sits at the midpoint, pushed sideways by half the distance; for a
		// start at (0, 0) and a target at (4, 0) it is (2, -2), so the path bows below the
		// straight line.
		Vector3 arcPoint = startingPos + (targetPos - startingPos) / 2 + Vector3.Cross((targetPos - startingPos).normalized, Vector3.forward) * ((targetPos - startingPos) / 2).magnitude;
		Vector3 arcGemPoint = startingGemPos + (targetGemPos - startingGemPos) / 2 + Vector3.Cross((targetGemPos - startingGemPos).normalized, Vector3.forward) * ((targetGemPos - startingGemPos) / 2).magnitude;

		float scaleSize = 1;

		while (lerp < 1)
		{
			lerp += Time.deltaTime / 3;

			Vector3 lerp1 = Vector3.Lerp(startingPos, arcPoint, lerp);
			Vector3 lerp2 = Vector3.Lerp(arcPoint, targetPos, lerp);

			Vector3 lerp3 = Vector3.Lerp(startingGemPos, arcGemPoint, lerp);
			Vector3 lerp4 = Vector3.Lerp(arcGemPoint, targetGemPos, lerp);

			scaleSize = Mathf.Lerp(1, 0.125f, lerp);

			// Lerping between two lerps gives a quadratic curve through the control point; Lerp
			// clamps, so a last step past 1 still lands exactly on the target.
			plate.position = Vector3.Lerp(lerp1, lerp2, lerp);
			gem.position = Vector3.Lerp(lerp3, lerp4, lerp);

			plateSprite.scale = new Vector3(scaleSize, scaleSize, 1);
			gemSprite.scale = new Vector3(scaleSize, scaleSize, 1);

			yield return false;
		}

        LevelAudioManager.Play("Victorious Pickup");

        for (int i = 0; i < players.Length; i++)
        {
            playerCont[i].AnimationLocked = true;

            Animations anim = players[i].GetComponent<Animations>();

            anim.ChangeAnimation("getItemFront");
        }

		yield return new WaitForSeconds(2);

        for (int i = 0; i < playerCont.Length; i++)
        {
            playerCont[i].AnimationLocked = false;
        }

		// Hides this object's renderer and the gem's while the object stays active, so the
		// coroutine keeps running through the camera moves.
		renderer.enabled = false;
		gem.renderer.enabled = false;

		Cam cameraStats = Camera.main.GetComponent<Cam>();
		cameraStats.SetCameraTarget(cameraTargetPos, 0, 0, 15, cameraStats.bounds, gameObject);
		
		yield return new WaitForSeconds(2);

		MuralRoomManager.AnimateDispenser();

		yield return new WaitForSeconds(2);

		cameraStats.SetCameraTarget(new Vector3(0,10,0), 0, 0, 15, 0, true, false, cameraStats.bounds, gameObject);

		yield return new WaitForSeconds(2);

		GameStats.stats.save.SetSolve("MuralPlateEntry", false);

        for (int i = 0; i < playerCont.Length; i++)
        {
            playerCont[i].LockInput(0.1f, false);
        }

		// Deactivation comes last because it stops this coroutine.
		gameObject.SetActive(false);
	}
}
