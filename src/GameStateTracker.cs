/*
 * Starts the assigned CinematicManager's cinematic when the scene starts, when an object tagged
 * Player enters this trigger, or both, depending on the two flags. AllPlates is the only question,
 * and its check is just a null test on cine.
 */
using UnityEngine;

public class GameStateTracker : MonoBehaviour
{

    [System.Flags]
	public enum QuestionsType { AllPlates };
    public bool checkOnStart;
    public bool checkOnEnter;
    public QuestionsType question;
    public CinematicManager cine;

    void Start() 
    {
        if (checkOnStart) {
            switch (question) {
                case QuestionsType.AllPlates: {
                        if (cine)
                            cine.StartCinematic();
                    } break;
            }
        } 

    }

    void OnTriggerEnter(Collider other)
    {
        if (checkOnEnter && other.tag == "Player") {
            switch (question) {
                case QuestionsType.AllPlates: {
                        if (cine)
                            cine.StartCinematic();
                    } break;
            }
        } 
    }
}
