// Stand-in for Unity's image-effect scripts (Standard Assets ImageEffectBase, a C# Bloom) and the PolyMesh component.
// Nothing is drawn: the effects keep their shader, material and settings for the scripts that drive them.
using UnityEngine;

/// <summary>Base of the post-process effects: the effect's shader and a material made from it on first use.</summary>
[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;

	[System.NonSerialized] Material m_Material;

	/// <summary>Turns the effect off when it has no shader or the shader isn't supported.</summary>
	protected virtual void Start()
	{
		if (!shader || !shader.isSupported)
			enabled = false;
	}

	protected Material material
	{
		get
		{
			if (m_Material == null)
			{
				m_Material = new Material(shader);
			}
			return m_Material;
		}
	}

	protected virtual void OnDisable()
	{
		if (m_Material)
			DestroyImmediate(m_Material);
	}
}

/// <summary>The bloom camera effect: only its intensity is driven by the scripts.</summary>
[RequireComponent(typeof(Camera))]
public class BloomCSharp : MonoBehaviour
{
	public float bloomIntensity = 0.5f;
}

/// <summary>A polygon mesh drawn by the MeshRenderer beside it.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class PolyMesh : MonoBehaviour
{
}
