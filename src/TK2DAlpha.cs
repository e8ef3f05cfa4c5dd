/*
 * Pulses the attached tk2dSprite's alpha between minAlpha and maxAlpha every frame, keeping the
 * RGB of color.
 */
using UnityEngine;

public class TK2DAlpha : MonoBehaviour
{
    private tk2dSprite sprite;
    public float startTime;
    public float speed = 1f;
    public float maxAlpha = 1f;
    public float minAlpha = 0f;
    public Color color = Color.white;

    void Start()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    void Update()
    {
        float t = Time.time * speed + startTime;
        // The absolute cosine stays in 0..1 and repeats every pi/speed seconds, so with startTime
        // 0 and Time.time 0, cos is 1 and alpha equals maxAlpha.
        t = Mathf.Abs(Mathf.Cos(t));
        float alpha = Mathf.Lerp (minAlpha, maxAlpha, t);
        sprite.color = new Color (color.r, color.g, color.b, alpha);
    }
}
