/*
 * Keeps this GameObject alive across scene loads.
 */
using UnityEngine;

public class DontDestroyBetweenScenes : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
