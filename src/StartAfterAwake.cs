using UnityEngine;

public class StartAfterAwake : MonoBehaviour {
    void Awake()
    {
        // Deactivating here means Start only runs once something re-enables this object.
        this.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () {
        Debug.Log ("THIS IS MY START!!!");
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
