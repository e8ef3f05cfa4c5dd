/*
 * Shifts tagged background objects to fake depth. Start fills each layer's backgrounds by tag and
 * pulls them toward the camera by rateOfMovement. ParallaxUpdate, called from elsewhere with a
 * movement delta, moves each background by that delta scaled per axis by its layer's rate.
 */
using UnityEngine;
using System.Collections.Generic;

public class Parallax : MonoBehaviour {

    [System.Serializable]
    public class ParallaxLayer {
        public string tag;
        public Vector2 rateOfMovement;
        public GameObject[] backgrounds;
    }

    public List<ParallaxLayer> parallaxLayers;

	void Start () {
        for (int i = 0; i < parallaxLayers.Count; i++) {
            // Replaces any backgrounds set in the inspector with every object carrying the layer's
            // tag.
            parallaxLayers[i].backgrounds = GameObject.FindGameObjectsWithTag(parallaxLayers[i].tag);
        }

        Vector2 cameraPos = new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y);
        for (int i = 0; i < parallaxLayers.Count; i++) {
            for (int j = 0; j < parallaxLayers[i].backgrounds.Length; j++) {
                Vector3 initialPos = parallaxLayers[i].backgrounds[j].transform.position;
                // Places each background a fraction of the way toward the camera; with rate 0.5,
                // background x 10 and camera x 0, it ends at 5, while rate 0 leaves it in place
                // and rate 1 puts it on the camera.
                parallaxLayers[i].backgrounds[j].transform.position = new Vector3(initialPos.x + (cameraPos.x - initialPos.x) * parallaxLayers[i].rateOfMovement.x,
                                                                                   initialPos.y + (cameraPos.y - initialPos.y) * parallaxLayers[i].rateOfMovement.y,
                                                                                   initialPos.z);
            }
        }
	}

    public void ParallaxUpdate(Vector2 lastMove) {
        // A zero delta is skipped; otherwise rate 1 moves a background by the full delta and rate
        // 0 leaves it still.
        if (lastMove != Vector2.zero) {
            for (int i = 0; i < parallaxLayers.Count; i++) {
                for (int j = 0; j < parallaxLayers[i].backgrounds.Length; j++) {
                    Vector3 initialPos = parallaxLayers[i].backgrounds[j].transform.position;
                    Vector2 moveTo = new Vector2(lastMove.x * parallaxLayers[i].rateOfMovement.x,
                                                                                       lastMove.y * parallaxLayers[i].rateOfMovement.y);
                    parallaxLayers[i].backgrounds[j].transform.position = new Vector3(initialPos.x + moveTo.x,
                                                                                       initialPos.y + moveTo.y,
                                                                                       initialPos.z);
                }
            }
        }
    }

}
