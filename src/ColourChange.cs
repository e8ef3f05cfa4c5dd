/*
 * Cycles a material through five colours, then plays a reverse animation and destroys itself.
 * StartAnimation starts the sequence. Each colour step comes when colourChangeTimer runs out, and
 * the timer is then reset to colourChangeTime.
 */
using UnityEngine;

public class ColourChange : MonoBehaviour
{
    public Color colourA, colourB, colourC, colourD, colourE;
    public int colourCounter;
    public bool started;
    public float colourChangeTime;
    public float colourChangeTimer;
    public Material textMaterial;
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(started)
        {
            if (colourChangeTimer <= 0)
            {
                ChangeColour();
            }
            else
            {
                colourChangeTimer -= Time.deltaTime;
            }
        }
	}

    /// <summary>
    /// colourCounter chooses the step: 0 to 4 set colours A to E, 5 plays the reverse animation,
    /// and 6 destroys the object. For example, with colourChangeTime 1 the first colour shows at
    /// about 1.5 s, E at about 5.5 s, the reverse starts at about 6.5 s and the object is destroyed
    /// at about 7.5 s.
    /// </summary>
    void ChangeColour()
    {
        switch (colourCounter)
        {
            case 0:
                textMaterial.color = colourA;
                break;
            case 1:
                textMaterial.color = colourB;
                break;
            case 2:
                textMaterial.color = colourC;
                break;
            case 3:
                textMaterial.color = colourD;
                break;
            case 4:
                textMaterial.color = colourE;
                break;

            case 5:
                animation.Play("UpgradeCompleteReverse");
                break;
            case 6:
                Destroy(this.gameObject);
                break;
        }

        colourCounter++;

        ResetTimer();
    }

    /// <summary>
    /// The first colour change waits 1.5 s, whatever colourChangeTime is set to.
    /// </summary>
    public void StartAnimation()
    {
        started = true;
        colourChangeTimer = 1.5f;
        animation.Play();
    }

    void ResetTimer()
    {
        colourChangeTimer = colourChangeTime;
    }
}
