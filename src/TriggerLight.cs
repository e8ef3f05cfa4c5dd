using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// When the player enters, fades its lights toward the intensities set here, at fadeSpeed
/// intensity units per second (the speed of the trigger entered last). As with LerpTrigger, a light shared by several triggers is kept
/// once in a static list holding its target, so a placed hat can store every light's target and
/// give them back when the player returns to it.
/// </summary>
public class TriggerLight : MonoBehaviour
{
	[System.Serializable]
	public class TriggeredLight
	{
		public Light light;
		public float intensity;
	}

	private class LevelLight
	{
		public Light light;
		public float targetIntensity;
		public float fadeSpeed;
	}

	public TriggeredLight[] lights;
	public float fadeSpeed = 1.0f;

	private static List<LevelLight> lightsInLevel = new List<LevelLight>();
	private static int fadedFrame = -1;

	void Start()
	{
		// Lights destroyed with an earlier level are dropped before this level's are added.
		for (int i = lightsInLevel.Count - 1; i >= 0; i--)
		{
			if (!lightsInLevel[i].light)
			{
				lightsInLevel.RemoveAt(i);
			}
		}

		for (int i = 0; i < lights.Length; i++)
		{
			if (lights[i].light && Find(lights[i].light) == null)
			{
				LevelLight levelLight = new LevelLight();
				levelLight.light = lights[i].light;
				// Nothing fades until a trigger sets a new target.
				levelLight.targetIntensity = lights[i].light.intensity;
				levelLight.fadeSpeed = fadeSpeed;
				lightsInLevel.Add(levelLight);
			}
		}
	}

	void Update()
	{
		// Every trigger updates, but the shared lights are moved once a frame.
		if (fadedFrame == Time.frameCount)
		{
			return;
		}
		fadedFrame = Time.frameCount;

		for (int i = 0; i < lightsInLevel.Count; i++)
		{
			Light light = lightsInLevel[i].light;
			if (light && light.intensity != lightsInLevel[i].targetIntensity)
			{
				light.intensity = Mathf.MoveTowards(light.intensity, lightsInLevel[i].targetIntensity, lightsInLevel[i].fadeSpeed * Time.deltaTime);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			for (int i = 0; i < lights.Length; i++)
			{
				LevelLight levelLight = Find(lights[i].light);
				if (levelLight != null)
				{
					levelLight.targetIntensity = lights[i].intensity;
					levelLight.fadeSpeed = fadeSpeed;
				}
			}
		}
	}

	static LevelLight Find(Light light)
	{
		for (int i = 0; i < lightsInLevel.Count; i++)
		{
			if (lightsInLevel[i].light == light)
			{
				return lightsInLevel[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The target of every light in the level, in list order; null when the level has none.
	/// </summary>
	public static float[] ReturnLightIntensities()
	{
		if (lightsInLevel.Count == 0)
		{
			return null;
		}

		float[] intensities = new float[lightsInLevel.Count];
		for (int i = 0; i < intensities.Length; i++)
		{
			intensities[i] = lightsInLevel[i].targetIntensity;
		}
		return intensities;
	}

	/// <summary>
	/// Gives back targets taken by ReturnLightIntensities in the same level; the lights then fade
	/// to them.
	/// </summary>
	public static void SetIntensities(float[] intensities)
	{
		for (int i = 0; i < intensities.Length && i < lightsInLevel.Count; i++)
		{
			lightsInLevel[i].targetIntensity = intensities[i];
		}
	}
}
