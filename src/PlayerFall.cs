using UnityEngine;

public class PlayerFall : MonoBehaviour
{
	public Transform deathCollider;

	private CharacterController cont;

	private Vector3 movement = Vector3.zero;
	
	private float GravityPower = 45f;
	
	public bool useFixedUpdate = false;

	private bool isInRange = false;
	
	/// <summary>
	/// Gets reference to the CharacterController component, called on level startup
	/// </summary>
	void Start()
	{
		cont = GetComponent<CharacterController>();
	}

	/// <summary>
	/// Called at fixed intervals, pulls the player down and flags when the death collider is within reach.
	/// </summary>
	void FixedUpdate()
	{
		if (useFixedUpdate)
		{
			// Velocity is never reset, so the fall keeps accelerating at 45 units per second
			// squared for as long as the component runs.
			movement -= new Vector3(0, GravityPower, 0) * Time.fixedDeltaTime;
			
			cont.Move(movement * Time.fixedDeltaTime);

			// Speed includes one extra step of gravity, estimating the velocity of the next tick.
			float speed = (movement - new Vector3(0, GravityPower, 0) * Time.fixedDeltaTime).magnitude;
			
			if (!isInRange)
			{
				// In range when the gap is below the next step plus half the collider's height
				// plus half the controller's height, i.e. the surfaces could touch within one
				// step.
				if (Vector3.Distance(deathCollider.position, transform.position) < speed * Time.fixedDeltaTime + deathCollider.collider.bounds.size.y / 2f + (cont.height / 2f))
				{
					isInRange = true;
				}
			}
		}
	}

	/// <summary>
	/// Called once per frame, pulls the player down and flags when the death collider is within reach.
	/// </summary>
	void Update ()
	{
		// Only one of Update and FixedUpdate moves the player, chosen by useFixedUpdate.
		if (!useFixedUpdate)
		{
			movement -= new Vector3(0, GravityPower, 0) * Time.deltaTime;

			cont.Move(movement * Time.deltaTime);

			float speed = (movement - new Vector3(0, GravityPower, 0) * Time.deltaTime).magnitude;
			
			if (!isInRange)
			{
				if (Vector3.Distance(deathCollider.position, transform.position) < speed * Time.deltaTime + deathCollider.collider.bounds.size.y / 2f + (cont.height / 2f))
				{
					isInRange = true;
				}
			}
		}
	}
}
