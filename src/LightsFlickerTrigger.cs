/*
 * Flickers a group of PolyMesh lights on when the player or an active clone enters the trigger,
 * and switches them all off when the last one leaves. Each light has a remaining toggle count and
 * a countdown in lists indexed alike with lights. OnTriggerEnter fills these lists, and Update
 * counts them down and toggles the renderers. The first entry gets a longer random sequence, while
 * later entries usually switch the lights straight on.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic;

[RequireComponent (typeof(Rigidbody))]
public class LightsFlickerTrigger : MonoBehaviour
{
	public GameObject lightsSection;
	List <Renderer> lights = new List <Renderer>();
	List <int> flickersRemaining = new List<int>();
	List <float> nextFlickerTime = new List<float>();
	bool currentlyFlickering;
    bool lightsOn;
    bool previouslyTriggered;
    int playerInTriggers;

    public bool allMeshesUseSameTimes;
	public int minFlickers = 3;
	public int maxFlickers = 5;
	public float minFlickerTimer = 0.1f;
	public float maxFlickerTimer = 0.25f;

	/// <summary>
	/// Lights start off, and the three lists are built in step so that index i refers to the same
	/// mesh in each.
	/// </summary>
	void Start ()
	{
		PolyMesh[] children = lightsSection.GetComponentsInChildren <PolyMesh> ();

		for (int i=0; i < children.Length; i++)
		{
			lights.Add (children[i].renderer);
			lights[i].enabled = false;
			flickersRemaining.Add (0);
			nextFlickerTime.Add (0f);
		}
	}

	void OnTriggerEnter (Collider other) 
	{
        if (other.tag == "Player" || other.tag == "Clone")
        {
            if (other.tag == "Clone" && !other.GetComponent<PlayerMechanics>().CloneActive)
            {
                return;
            }
            playerInTriggers++;
            if (lightsOn)
            {
                return;
            }

            if (!previouslyTriggered)
            {
                for (int i = 0; i < flickersRemaining.Count; i++)
                {
                    // The integer Range excludes the max, and an even count is bumped to the next
                    // odd one, so lights that start off always end on; with the defaults, 3 stays
                    // 3 and 4 becomes 5.
                    int newFlickerCount = Random.Range(minFlickers, maxFlickers);

                    if (newFlickerCount % 2 != 1)
                    {
                        newFlickerCount++;
                    }
                    flickersRemaining[i] = newFlickerCount;
                    nextFlickerTime[i] = Random.Range(minFlickerTimer, maxFlickerTimer);

                    // With shared timing, only mesh 0 is rolled; its values are copied to the rest
                    // and the loop stops.
                    if (allMeshesUseSameTimes && flickersRemaining.Count > 1)
                    {
                        for (int j = 1; j < flickersRemaining.Count; j++)
                        {
                            flickersRemaining[j] = flickersRemaining[0];
                            nextFlickerTime[j] = nextFlickerTime[0];
                        }
                        break;
                    }
                }
                previouslyTriggered = true;
            }
            else
            {
                for (int i = 0; i < flickersRemaining.Count; i++)
                {
                    // On later entries there is a one-in-ten chance of a short three-toggle
                    // flicker; otherwise a single immediate toggle turns the light on.
                    int randomFlicker = Random.Range(0, 10);

                    if (randomFlicker == 9)
                    {
                        flickersRemaining[i] = 3;
                        nextFlickerTime[i] = Random.Range(minFlickerTimer, maxFlickerTimer);
                    }
                    else
                    {
                        flickersRemaining[i] = 1;
                        nextFlickerTime[i] = 0f;
                    }

                    if (allMeshesUseSameTimes && flickersRemaining.Count > 1)
                    {
                        for (int j = 1; j < flickersRemaining.Count; j++)
                        {
                            flickersRemaining[j] = flickersRemaining[0];
                            nextFlickerTime[j] = nextFlickerTime[0];
                        }
                        break;
                    }
                }
            }
            currentlyFlickering = true;
            lightsOn = true;
        }
	}


	void OnTriggerExit(Collider other) 
	{
        if (other.tag == "Player" || other.tag == "Clone")
        {
            // Lights turn off only once every counted player or clone has left.
            playerInTriggers--;
            if (playerInTriggers > 0)
            {
                return;
            }
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].enabled = false;
                currentlyFlickering = false;
                lightsOn = false;
            }
        }
	}

	void Update () 
	{
		if (currentlyFlickering)
		{
			for (int i=0; i < lights.Count; i++)
			{
				nextFlickerTime[i] -= Time.deltaTime;

				if (nextFlickerTime[i] <= 0f && flickersRemaining[i] > 0)
				{
					lights[i].enabled = !lights[i].enabled;
					flickersRemaining[i]--;

					if (flickersRemaining [i] > 0)
					{
						// The wait before the last toggle is tripled, so with the defaults it
						// falls between 0.3 and 0.75 seconds.
						nextFlickerTime[i] = Random.Range(minFlickerTimer, maxFlickerTimer) * (flickersRemaining[i] == 1 ? 3 : 1);	// N.B. If on the last flicker, set it to x3 it's normal value
						// In shared mode, mesh 0 drives the others, which copy its enabled state,
						// count and timer each time it toggles.
						if (allMeshesUseSameTimes && flickersRemaining.Count > 1)
						{
							for (int j = 1; j < flickersRemaining.Count; j++)
							{
								lights[j].enabled = lights[0].enabled;
								flickersRemaining[j] = flickersRemaining[0];
								nextFlickerTime[j] = nextFlickerTime[0];
							}
							break;
						}
						continue;
					}

					// Only get to this after the last flicker of a mesh
					for (int j = 0; j < flickersRemaining.Count; j++)
					{
						if (flickersRemaining [j] > 0 && !allMeshesUseSameTimes)
						{
							// another mesh is still flickering
							return;
						}
					}
					currentlyFlickering = false;
				}	
			}
		}
	}
}
