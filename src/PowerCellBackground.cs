using UnityEngine;

/// <summary>
/// Only holds a sprite and a target colour. It has no behaviour of its own.
/// </summary>
public class PowerCellBackground : MonoBehaviour {
	public tk2dSprite sprite;
	public Color targetColor;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
