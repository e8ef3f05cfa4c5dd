/*
 * A coin that, once spawned, flies along a curve from its spawn point toward a random side point
 * and onto the player, and is collected when it touches them.
 */
using UnityEngine;

public class Gen4Coin : Coin
{
	private float lerp;

	public float time;

	public float force;

	private Vector3 start;

	private Vector3 target1;

	private Transform playerTrans;

	protected override void Start()
	{
		myTransform = base.transform;
		start = myTransform.position;
		Vector2 insideUnitCircle = UnityEngine.Random.insideUnitCircle;
		insideUnitCircle *= force;
		target1 = start + new Vector3(insideUnitCircle.x, insideUnitCircle.y, 0f);
		GameObject gameObject = GameObject.FindGameObjectWithTag("Player");
		playerTrans = gameObject.transform;
	}

	private void Update()
	{
		// After time seconds lerp reaches 1, and Vector3.Lerp clamps t, so the coin then sits on
		// the player. The nested lerp blends a path bending toward target1 into a straight path to
		// the player.
		lerp += Time.deltaTime / time;
		myTransform.position = Vector3.Lerp(Vector3.Lerp(start, target1, lerp), Vector3.Lerp(start, playerTrans.position, lerp), lerp);
	}

	protected override void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			LevelAudioManager.Play("Coin", myTransform.position);
			GameStats.stats.UI.AddCoin();
			UnityEngine.Object.Instantiate(particle, myTransform.position, Quaternion.identity);
			GameStats.stats.PickedUpCoin(this);
			// Hiding the mesh and disabling the collider stop the pickup from firing twice.
			GetComponentInChildren<MeshRenderer>().enabled = false;
			base.collider.enabled = false;
		}
	}

	public override string GetName
	{
		get
		{
			return base.name;
		}
	}
}
