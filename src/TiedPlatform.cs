/*
 * Pins an object at a fixed offset from another transform on each physics step. Each change in
 * position is passed to players standing on a child Platform, so they ride along with it.
 */
using UnityEngine;

public class TiedPlatform : MonoBehaviour {

    Platform platform;

	public Transform Tie;
	public Vector3 Offset;

	public Transform myTransform;
	public Vector3 oldPos;
    public Vector3 movement;

    public bool sameMovement = false;

	// Use this for initialization
	void Awake ()
	{
		myTransform = transform;

        platform = GetComponentInChildren<Platform>();

		oldPos = myTransform.position;
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		myTransform.position =  Tie.position + Offset;

		if (oldPos != myTransform.position)
		{
            movement = myTransform.position - oldPos;

			oldPos = myTransform.position;

            sameMovement = false;
        }

        // sameMovement makes each delta go out only once; it is not sent again until the position
        // changes. If no players are on the platform, the delta waits and is sent on the first
        // step that has one.
        if (platform && movement != Vector3.zero && !sameMovement)
        {
            if (platform.players.Count > 0)
            {
                for (int i = 0; i < platform.players.Count; i++)
                {
                    if (platform.players[i] != null)
                    {
                        platform.players[i].PlatformMovement(movement);
                    }
                }
                sameMovement = true;
            } 
        }
	}
}
