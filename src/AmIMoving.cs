/*
 * Records every GameObject's position at Start, then compares each object with its recorded
 * position whenever moveTest is switched on. Objects that have moved, have a Collider and lack a
 * Rigidbody are added to objectsThatMoved. The comparison relies on index i meaning the same
 * object in objectsInScene and startingPositions, as filled in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmIMoving : MonoBehaviour
{
	public bool populate;
    public bool moveTest;
    public GameObject[] objectsInScene;
    public List<Vector3> startingPositions = new List<Vector3>();
    public List<GameObject> objectsThatMoved = new List<GameObject>();

    void Start()
    {
        objectsInScene = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        for (int i = 0; i < objectsInScene.Length; i++)
        {
            startingPositions.Add(objectsInScene[i].transform.position);
        }
    }

    // Update is called once per frame
    void Update()
    {
        MoveTest();
    }

    void Populate()
    {
        if(populate)
        {
            objectsInScene = FindObjectsOfType(typeof(GameObject)) as GameObject[];
            for (int i = 0; i < objectsInScene.Length; i++)
            {
                startingPositions.Add(objectsInScene[i].transform.position);
            }

        }
    }

    void MoveTest()
    {
        if(moveTest == true)
        {
            for (int i = 0; i < objectsInScene.Length; i++)
            {
                // Destroyed objects compare equal to null in Unity, so they are skipped instead of
                // throwing.
                if (objectsInScene[i] == null) continue;
                if (objectsInScene[i].transform.position != startingPositions[i])
                {
					if(objectsInScene[i].GetComponent<Collider>() != null)
					{
						if(objectsInScene[i].GetComponent<Rigidbody>() == null)
						{
	                        objectsThatMoved.Add(objectsInScene[i]);
						}
					}
                }
            }
			// Resetting the flag makes each switch-on run a single scan; objectsThatMoved is never
			// cleared, so a second scan can add the same object again.
			moveTest = false;
        }
    }
}
