/*
 * A MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine;

public class AnimationExtension : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
