/*
 * Plays a typewriter-style narrative scene. It reveals lines from an XML text resource one letter
 * at a time into a text mesh with a blinking '|' cursor, and moves the camera down as the text
 * grows. Read owns the typing state, and the MessageSpam coroutine pauses it through
 * spammingMessages while it floods the screen. Once every line is typed, StartMenu ends the level,
 * going to the start menu for the intro or to the credits for the outro.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic; using System.Linq; using System.Xml.Linq;

public class IntroNarrative : MonoBehaviour
{
	public Transform cam;
	TextAsset Narrative;
	List <string> words = new List<string>();
	List <string> messages = new List<string>();
	char[] letters;
	int currentLetter;
	int lineNumber;
	public string fileName = "NarrativeScript";
	public string text;
	float delay;
	public float letterDelay = 0.01f;
	public float underscoreTimer = 0.5f;
	float underscoreTime;
	public tk2dTextMesh textMesh;
	public tk2dBaseSprite fadebox;
	public bool displayedName;
	bool displayingUnderscore;
	bool spammingMessages;
	public GameObject blip;
	public GameStats.SaveData blankSaveTemplate;

	int loopedAudio1 = -1;
	int loopedAudio2 = -1;

    int cameraYOffset = 6;
    float cameraXOffset = -0.3f;

    public bool introCinematic = true;

	void Awake ()
	{
		Narrative = Resources.Load (fileName) as TextAsset;
		
        if (introCinematic)
        {
			// The intro resets the save data to the given template and also loads the Messages
			// list that MessageSpam cycles through.
			GameStats.stats.ResetSaveData(blankSaveTemplate);
            words = Lines("Intro");
            messages = Lines("Messages");
        }
        else
        {
            words = Lines("Outro");
        }

        letters = words[lineNumber].ToCharArray ();
		currentLetter = 0;
	}
	
	void Update ()
	{
		Read();
		CameraUpdate();
	}

	void CameraUpdate ()
	{
		if (cam)
		{
			// While the text's centre is above zero the camera stays at y 0; once it drops below,
			// the camera tracks the text's bottom edge plus cameraYOffset, which MessageSpam
			// lowers from 6 to -3.
			if (textMesh.renderer.bounds.center.y < 0)
			{
				cam.position = new Vector3 (cameraXOffset, textMesh.renderer.bounds.center.y - textMesh.renderer.bounds.extents.y + cameraYOffset, -10);
			}
			else
			{
				cam.position = new Vector3(cameraXOffset, 0, -10);
			}
		}
	}

	void Read ()
	{
		// Typing stops once every line is done and is suspended while MessageSpam runs.
		if (lineNumber != words.Count && spammingMessages == false)
		{
			if (delay <= 0f)
			{
				// ResetDelay adds to the possibly negative delay rather than setting it, so the
				// overshoot from a long frame carries into the next letter.
				ResetDelay ();
				AddNextLetter ();
				currentLetter++;

				if (currentLetter == letters.Length)
				{
					lineNumber++;

                    switch (lineNumber)
                    {
                        // In the intro, finishing line index 4 hands control to MessageSpam, which
                        // resumes typing at index 5 afterwards; in the outro this case behaves
                        // like the default.
                        case 5:
                            if (introCinematic)
                            {
                                LevelAudioManager.Delete(loopedAudio1);
                                loopedAudio1 = -1;

                                if (displayingUnderscore)
                                {
                                    if (textMesh.text[textMesh.text.Length - 1] == '|')
                                    {
                                        textMesh.text = textMesh.text.TrimEnd(new char[] { '|' });
                                        textMesh.Commit();
                                    }
                                    displayingUnderscore = false;
                                    // Keeps the cursor hidden for ten seconds; MessageSpam resets
                                    // this timer once it starts.
                                    underscoreTime = 10f;
                                }

                                StartCoroutine(MessageSpam());
                            }
                            else if (lineNumber < words.Count)
                            {
                                letters = words[lineNumber].ToCharArray();
                                currentLetter = 0;
                            }
                            else
                            {
                                LevelAudioManager.Delete(loopedAudio1);
                                StartCoroutine(StartMenu());
                            }
                            break;
                        default:
                            if (lineNumber < words.Count)
                            {
                                letters = words[lineNumber].ToCharArray();
                                currentLetter = 0;
                            }
                            else
                            {
                                LevelAudioManager.Delete(loopedAudio1);
                                StartCoroutine(StartMenu());
                            }
                            break;
                    }
                }
			}
			else
			{
				delay -= Time.deltaTime;
			}

			// Rewriting the mesh from text each frame also drops the cursor added last frame, so
			// the code below re-adds the cursor if it is due.
			textMesh.text = text;
		}

		// Underscore underscore invonvenience
		if (underscoreTime <= 0f)
		{
			displayingUnderscore = !displayingUnderscore;
			underscoreTime = underscoreTimer;
		}
		else
		{
			underscoreTime -= Time.deltaTime;
		}

		if (displayingUnderscore)
		{
			if (textMesh.text[textMesh.text.Length - 1] != '|')
			{
				textMesh.text += '|';
			}
		}
		else
		{
			if (textMesh.text[textMesh.text.Length - 1] == '|')
			{
				textMesh.text = textMesh.text.TrimEnd(new char[]{'|'});
			}
		}

		textMesh.Commit ();
	}

	/// <summary>
	/// '*' becomes a line break; a full stop or comma stops the typing loop and lengthens the pause
	/// by 0.2 or 0.1 seconds; any other character restarts the loop if it has stopped.
	/// </summary>
	void AddNextLetter ()
	{
		if (letters [currentLetter] == '*')
		{
			text += '\n';
		}
		else
		{
			text += letters [currentLetter];

			switch (letters [currentLetter])
			{
			case '.':
				LevelAudioManager.Delete(loopedAudio1);
				loopedAudio1 = -1;
				delay += 0.2f;
				break;
			case ',':
				LevelAudioManager.Delete(loopedAudio1);
				loopedAudio1 = -1;
				delay += 0.1f;
				break;
			default:
				if (loopedAudio1 == -1)
				{
					loopedAudio1 = LevelAudioManager.PlayLoop("Type");
				}
				break;
			}
		}
	}

	void ResetDelay ()
	{
		delay += letterDelay;
	}

	/// <summary>
	/// Parses the whole resource on each call and returns the child element values of the first
	/// Event with a matching id, with '*' turned into line breaks.
	/// </summary>
	public List <string> Lines (string nodeName) 
	{
		XDocument doc = XDocument.Parse (Narrative.text);
		
		IEnumerable<XElement> eventQuery =
			from newEvent in doc.Descendants ()
				where newEvent.Name == "Event" && newEvent.Attribute ("id").Value == nodeName
				select newEvent;

		XElement quote = eventQuery.FirstOrDefault ();

		IEnumerable<XElement> data = quote.Elements();

		List<string> nodes = new List<string> ();

		foreach (XElement node in data) 
		{
			nodes.Add (node.Value);
		}

		if (nodes.Count > 0)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				nodes[i] = nodes[i].Replace ("*", "\n");
			}
		}

		return nodes;
	}

	IEnumerator StartMenu ()
	{
		yield return new WaitForSeconds (2f);
		renderer.enabled = false;
		blip.SetActive (true);
		LevelAudioManager.Play ("Bamf");
		yield return new WaitForSeconds (0.5f);
        if (introCinematic)
        {
            GameStats.stats.EndLevel("IntroCinematic", "StartMenu", true, false, true, 0);
        }
        else
        {
            GameStats.stats.EndLevel("OutroCinematic", "Credits", true, true, true, 0);
        }
    }

	IEnumerator MessageSpam ()
	{
		spammingMessages = true;

		yield return new WaitForSeconds (1.5f);

		displayingUnderscore = false;
		underscoreTime = underscoreTimer;

		yield return StartCoroutine(ExtensionMethods.SingleFramePaused());

		loopedAudio2 = LevelAudioManager.PlayLoop ("Spam");

		int messageNum = 0;

		// Appends 80 messages 0.02 seconds apart, wrapping the index after 17, so Messages is read
		// only from entries 0 to 17.
		for (int i = 0; i < 80; i++)
		{
			textMesh.text += messages[messageNum];
			messageNum++;

			if (messageNum > 17)
			{
				messageNum = 0;
			}

			textMesh.Commit ();

			// Resetting the blink timer after each message keeps the cursor from toggling during
			// the flood.
			underscoreTime = underscoreTimer;
			yield return new WaitForSeconds (0.02f);
		}
		// Copies the flooded text back into text, because Read overwrites the mesh from it once
		// typing resumes.
		text = textMesh.text;

        // Nine steps of one unit each slide the camera offset from 6 to -3 relative to the text's
        // bottom edge.
        for (int i = 0; i < 9; i++)
        {
            cameraYOffset--;

            underscoreTime = underscoreTimer;
            yield return new WaitForSeconds(0.02f);
        }

        LevelAudioManager.Delete (loopedAudio2);
		loopedAudio2 = -1;
		spammingMessages = false;
		underscoreTime = underscoreTimer;

		// Resumes at index 5, the line after the one whose end started the flood.
		letters = words[lineNumber].ToCharArray();
		currentLetter = 0;
	}
}
