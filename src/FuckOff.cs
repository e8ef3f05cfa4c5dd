using UnityEngine;

public class FuckOff : MonoBehaviour
{
    public Material mat;
    public bool tit;

    // Update is called once per frame
    void Update()
    {
        // Assigns the material once on the first Update, then the flag stops it repeating.
        if (!tit)
        {
            this.renderer.material = mat;
            tit = true;
        }
    }
}
