/*
 * Runs in a loading scene and starts an async load of GameStats.stats.nextScene, or of a fixed
 * scene when fakeIt is set, with activation held back. It fades the black box out, animates the
 * loading text while progress stays below 0.9, then fades back to black and lets the new scene
 * activate.
 */
using UnityEngine;
using System.Collections;

public class LoadSceneScript : MonoBehaviour {

	private float alpha = 0;
	public tk2dSprite fadeBox;

    public bool fakeIt = false;

    private TextMesh text;
    /// <summary>
    /// cycleTime counts down from cycleTimer, and each quarter of the 2 s cycle adds a dot; e.g.
    /// with 1.2 s left the text is "Loading.", and once it passes 0 it resets.
    /// </summary>
    private float cycleTime = 2.0f;
    private float cycleTimer = 2.0f;

	void Start () {
        if (GameStats.stats || fakeIt) {
            fadeBox.color = new Color(0, 0, 0, 1);
            text = GetComponentInChildren<TextMesh>();

            if (fakeIt || GameStats.stats.SeamlessLoading) {
                text.renderer.enabled = false;
            }

            StartCoroutine (Load ());
        }
        else {
            Debug.LogError("Lamplight Error: No GameStats found");
        }
	}
	
    private void TextUpdate() {
        cycleTime -= Time.deltaTime;

        if (cycleTime > cycleTimer * 0.75f) {
            text.text = "Loading";
        } else if (cycleTime > cycleTimer * 0.5f) {
            text.text = "Loading.";
        } else if (cycleTime > cycleTimer * 0.25f) {
            text.text = "Loading..";
        } else if(cycleTime > 0) {
            text.text = "Loading...";
        } else {
            cycleTime = cycleTimer;
        }
    }

	private IEnumerator Load() {

		alpha = 1;
        AsyncOperation op;

		if (fakeIt) {
            op = Application.LoadLevelAsync("Gen3Core1");
		} else {
		    op = Application.LoadLevelAsync(GameStats.stats.nextScene);
        }

        // While activation is held, Unity stops progress at 0.9, so the wait loop below checks for
        // 0.9 rather than 1.
        op.allowSceneActivation = false;

		yield return new WaitForSeconds (0.5f);


		// Alpha drops by deltaTime each frame, so the fade from 1 to 0 lasts about one second.
		while (alpha > 0) {
			alpha -= Time.deltaTime;
			fadeBox.color = new Color (0, 0, 0, alpha);
			yield return false;
		}

        while (op.progress < 0.9f) {
            if (!GameStats.stats || GameStats.stats.SeamlessLoading) {
                TextUpdate();
            }
            yield return false;
        }
        while (alpha < 1) {
            alpha += Time.deltaTime;
            fadeBox.color = new Color (0, 0, 0, alpha);
            yield return false;
        }
        op.allowSceneActivation = true;
	}
}
