/*
 * Types a main and a child TextMesh one character per characterDelay, using an underscore in each
 * starting text as the cursor, while pulsing both renderers' alpha and destroying the object once
 * lifeTimer has passed and the alpha reaches zero.
 */
using UnityEngine;

public class ErrorTextScript : MonoBehaviour {
	
	// If following the player, set this to true
	public bool FollowPlayer = false;
	
	// Private Variables
	private Transform player;
	private Transform myTransform;

	private TextMesh myTextMesh;
	private TextMesh childTextMesh;
	private MeshRenderer myRend;
	private MeshRenderer childRend;

	private float charDelay = 0.0F;

	// Text
	public string text = "Corrupt Location";
	public float characterDelay = 0.0F;

	public string childText = "0x0000003A01";
		
	public int myCharCount = 0;
	public int childCharCount = 0;
	private int myChar = 0;
	private int childChar = 0;

	// Alpha and Fading
	public float lifeTimer = 0.0F; // Time the text should be visible

	public float fadeSpeed = 0.0F;
	private bool fading = false;
	private float alpha = 0.0F;


	// Colors
	public Color color;


	void Start() {
		myTextMesh = GetComponent<TextMesh>();
		myRend = GetComponent<MeshRenderer>();

		// Turns the inspector duration into an absolute deadline on the Time.time clock.
		lifeTimer = Time.time + lifeTimer;

		childTextMesh = transform.GetChild(0).GetComponent<TextMesh>();
		childRend = transform.GetChild(0).GetComponent<MeshRenderer>();

		myTransform = transform;
		player = GameObject.FindGameObjectWithTag("Player").transform;

	}

	void Update() {

		// Corrupt Text does not instantly appear
		if(myChar < myCharCount && Time.time > charDelay) {
			// Each step puts the next character before the cursor; myCharCount must not exceed the
			// length of text, and every underscore present is replaced.
			myTextMesh.text = myTextMesh.text.Replace("_", System.Convert.ToString(text[myChar]) + "_");
			myChar += 1;
			
			charDelay = Time.time + characterDelay;

		} else if(myChar == myCharCount && Time.time > charDelay) {
			myTextMesh.text = myTextMesh.text.Replace("_", System.String.Empty);
			myChar += 1;

			charDelay = Time.time + characterDelay;

		} else if(childChar < childCharCount && Time.time > charDelay) {
			childTextMesh.text = childTextMesh.text.Replace("_", System.Convert.ToString(childText[childChar]) + "_");
			childChar += 1;

			charDelay = Time.time + characterDelay;
		} else if(childChar == childCharCount && Time.time > charDelay) {
			childTextMesh.text = childTextMesh.text.Replace("_", System.String.Empty);
			childChar += 1;

			charDelay = Time.time + characterDelay;

		}

		// Follow Player
		if(FollowPlayer) {
			myTransform.position = player.position + new Vector3(-4, 4.5f, 2);
		}

		// Update Color
		myRend.material.color = new Color(color.r, color.g, color.b, alpha);
		childRend.material.color = new Color(color.r, color.g, color.b, alpha);
		// Alpha climbs to 1, then falls; before the deadline it turns back up at 0.3, so with
		// fadeSpeed 1 it swings between 0.3 and 1 every 0.7 seconds.
		if(alpha >= 1.0F && !fading) {
			fading = true;
			alpha -= fadeSpeed * Time.deltaTime;
		}

		if(alpha <= 0.30F && fading && Time.time < lifeTimer) {
			fading = false;
			alpha += fadeSpeed * Time.deltaTime;
		}
		
		if(fading) {
			alpha -= fadeSpeed * Time.deltaTime;
		} else {
			alpha += fadeSpeed * Time.deltaTime;
		}

		// Destroy in lifeTime
		if(alpha <= 0 && Time.time > lifeTimer) { Destroy(gameObject); return; }

	}
}
