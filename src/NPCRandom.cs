/*
 * Moves an object between points and pauses for a random time in [minimumWaitTime,
 * maximumWaitTime] after each arrival. If either random-axis flag is on, each new target is drawn
 * within the bounds; otherwise it steps through the set points in order or picks one at random.
 * Update switches between moving toward the target and waiting for nextMoveTime. With
 * localPosition, Start shifts the points and bounds once by the starting position, so they are
 * entered as offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCRandom : MonoBehaviour {

	[System.Serializable]
	public class SetPoints
	{
		public List<Vector3> movePositions;
		public bool randomise;
	
		int counter;
		public int PositionCounter
		{
			get 
			{
				return counter;
			}
			set
			{
				counter = value;
			}
		}
	}
	public SetPoints setPositions;
	
	[System.Serializable]
	public class RandomPoint
	{
		public bool randomX = true;

		public float minimumXPoint;
		public float maximumXPoint;
	
		public bool randomY;

		public float minimumYPoint;
		public float maximumYPoint;
	}
	public RandomPoint randomPointBounds;	

	public float minimumWaitTime;
	public float maximumWaitTime;
	float nextMoveTime;
 
	public float speed;

	Vector3 targetPosition;
	
	bool moving;
	
	Transform myTransform;
	
	public bool localPosition;

	// Use this for initialization
	void Start ()
	{
		
		myTransform = transform;
		
		if (localPosition)
		{
			Vector3 pos = myTransform.position;
			for (int i = 0; i < setPositions.movePositions.Count; i++)
			{
				setPositions.movePositions[i] += pos;
			}

			if (randomPointBounds.randomX)
			{
				randomPointBounds.minimumXPoint += pos.x;
				randomPointBounds.maximumXPoint += pos.x;
			}
			if (randomPointBounds.randomY)
			{
				randomPointBounds.minimumYPoint += pos.y;
				randomPointBounds.maximumYPoint += pos.y;
			}
		}
		
		// The target begins at the current position. nextMoveTime is 0, so the first Update after
		// time passes 0 picks a real target.
		targetPosition = myTransform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (moving)
		{
			MovePlayer();
		}
		else if (Time.time > nextMoveTime)
		{
			if (randomPointBounds.randomX || randomPointBounds.randomY)
			{
				CalculateRandomPosition();
			}
			else
			{
				CalculateNextPosition();
			}

			moving = true;
		}		
	}
	
	void CalculateNextPosition()
	{
		if (setPositions.randomise)
		{
			int randomIndex = Random.Range(0, setPositions.movePositions.Count);
			SetTargetPosition(setPositions.movePositions[randomIndex]);
		}
		else
		{
			// The list must not be empty. The counter cycles 0..Count-1, so three points are
			// visited in the order 0, 1, 2, 0 and so on.
			SetTargetPosition(setPositions.movePositions[setPositions.PositionCounter]);
			
			//Increment the counter, or restart it at zero if it is equal to the number of patrol points
			if (setPositions.PositionCounter == setPositions.movePositions.Count - 1)
			{
				setPositions.PositionCounter = 0;
			}
			else
			{
				setPositions.PositionCounter++;
			}
		}
	}
	
	void CalculateRandomPosition()
	{
		float randomValue;

		if (randomPointBounds.randomX)
		{
			randomValue = Random.Range(randomPointBounds.minimumXPoint, randomPointBounds.maximumXPoint);
			// When both flags are on, the Y branch reads the X that was just set in
			// targetPosition, so both axes change. Z is always set to 0.
			SetTargetPosition(new Vector3(randomValue, targetPosition.y, 0f));
		}

		if (randomPointBounds.randomY)
		{
			randomValue = Random.Range(randomPointBounds.minimumYPoint, randomPointBounds.maximumYPoint);
			SetTargetPosition(new Vector3(targetPosition.x, randomValue, 0f));
		}
	}
	
	void MovePlayer()
	{
		myTransform.position = Vector3.MoveTowards(myTransform.position, targetPosition, speed * Time.deltaTime);
		
		//If we have reached the target, reset the timer ready to move to the next position
		if (myTransform.position == targetPosition)
		{
			moving = false;
			nextMoveTime = Time.time + GetRandomTime();
		}
	}
	
	void SetTargetPosition(Vector3 targetPos)
	{
		targetPosition = targetPos;
	}
	
	float GetRandomTime()
	{
		return Random.Range(minimumWaitTime, maximumWaitTime);
	}
}
