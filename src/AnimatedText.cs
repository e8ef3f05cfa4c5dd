/*
 * Shows text like a typewriter. Text queued with AddWords goes into totalText, and Update moves
 * one character per step into text, which is copied to every TextMesh each frame. A looping typing
 * sound plays while letters are still being revealed and is removed once the text is done.
 */
using UnityEngine;

public class AnimatedText : MonoBehaviour {

    public float letterDelay = 0.05f;
    public float underscoreTimer = 0.5f;
    public string text = string.Empty;
    public string textAudio;

    float delay;
    float underscoreTime;
    int currentLetter;
    int lineNumber;

    string totalText = string.Empty;

    public TextMesh[] textMeshes;

    bool displayingUnderscore;

    /// <summary>
    /// A value of -1 means no typing loop is playing. Any other value is the handle returned by
    /// LevelAudioManager.PlayLoop, which is needed later to delete the loop.
    /// </summary>
    int audioLoopIndex = -1;

    /// <summary>
    /// Clears both the visible text and the queued text and goes back to the first letter. The
    /// pending delay is kept.
    /// </summary>
    public void Clear()
    {
        currentLetter = 0;
        text = string.Empty;
        totalText = string.Empty;
    }

    public void AddWords(string words)
    {
        totalText += words;
    }

    /// <summary>
    /// Adds the newline straight to the visible text, not to the queue, so it shows at once.
    /// </summary>
    public void AddParagraph()
    {
        text += "\n";
    }

	// Update is called once per frame
	void Update ()
    {
        for (int i = 0; i < textMeshes.Length; i++)
        {
            textMeshes[i].text = text;
        }

        // Nothing happens while the queue is empty. Otherwise each frame does one of three things:
        // reveals one letter, counts down the delay, or stops the sound once every letter is
        // shown.
        if(totalText != string.Empty)
            if(currentLetter < totalText.Length && delay <= 0)
            {
                if (audioLoopIndex == -1)
                {
                    audioLoopIndex = LevelAudioManager.PlayLoop(textAudio);
                }

                AddNextLetter();
            }
            else if (delay > 0)
            {
                delay -= Time.deltaTime;
            }
            else
            {
                if (audioLoopIndex != -1)
                {
                    LevelAudioManager.Delete(audioLoopIndex);
                    audioLoopIndex = -1;
                }
            }
	}

    /// <summary>
    /// A '*' in the queue turns into a line break and adds no delay. Delays are added with += so
    /// any time left over from the countdown carries into the next letter. For example, "Hi." with
    /// letterDelay 0.05 waits 0.05, then 0.05, then 0.2 after the full stop.
    /// </summary>
    void AddNextLetter()
    {
        if (totalText[currentLetter] == '*')
        {
            AddParagraph();
        }
        else
        {
            text += totalText[currentLetter];
            switch (totalText[currentLetter])
            {
                case ('.'):
                    delay += 0.2f;
                    break;
                case (','):
                    delay += 0.1f;
                    break;
                default:
                    delay += letterDelay;
                    break;
            }
        }
        currentLetter++;
    }
}
