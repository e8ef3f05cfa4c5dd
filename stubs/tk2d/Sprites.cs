// Stand-in for 2D Toolkit (tk2d): sprites, sprite collections, text meshes and the tk2d camera (state only, no meshes).
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	// Local bounds of the sprite at scale 1: [0] centre, [1] size. Blank art is a 1x1 quad.
	public Vector3[] boundsData = new Vector3[] { Vector3.zero, new Vector3(1f, 1f, 0f) };
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>Index of the named sprite, or 0 when absent (as tk2d does).</summary>
	public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, 0); }
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return defaultValue;
	}
}

// In Unity a tk2d sprite or text mesh requires a MeshRenderer beside it.
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft,
		MiddleLeft, MiddleCenter
	}

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _spriteId;

	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { Vector3 s = _scale; s.x = Mathf.Abs(s.x) * (value ? -1f : 1f); scale = s; }
	}
	public bool FlipY
	{
		get { return _scale.y < 0f; }
		set { Vector3 s = _scale; s.y = Mathf.Abs(s.y) * (value ? -1f : 1f); scale = s; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			if (collection != null && collection.spriteDefinitions.Length > 0)
				value = Mathf.Clamp(value, 0, collection.spriteDefinitions.Length - 1);
			_spriteId = value;
		}
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length) return null;
			return collection.spriteDefinitions[_spriteId];
		}
	}

	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }

	public bool SetSprite(string spriteName)
	{
		int id = collection == null ? -1 : collection.GetSpriteIdByName(spriteName, -1);
		if (id == -1)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		SetSprite(id);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		if (newCollection != null) collection = newCollection;
		spriteId = newSpriteId;
	}

	/// <summary>Local-space bounds: the definition's bounds times scale.</summary>
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		if (def == null || def.boundsData == null || def.boundsData.Length < 2) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 c = def.boundsData[0];
		Vector3 s = def.boundsData[1];
		return new Bounds(new Vector3(c.x * _scale.x, c.y * _scale.y, c.z * _scale.z),
			new Vector3(s.x * Mathf.Abs(_scale.x), s.y * Mathf.Abs(_scale.y), s.z * Mathf.Abs(_scale.z)));
	}

	// Blank art is never trimmed.
	public Bounds GetUntrimmedBounds() { return GetBounds(); }

	public virtual void Build() { }
}

public class tk2dSprite : tk2dBaseSprite { }

// Deprecated in tk2d 2.x; kept as a sprite type.
public class tk2dAnimatedSprite : tk2dSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Anchor anchor = Anchor.LowerLeft;
	public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50f, 50f);
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _maxChars = 16;

	// Readable at once; Commit only rebuilds the (absent) mesh.
	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int maxChars { get { return _maxChars; } set { _maxChars = value; } }

	public void Commit() { }
	public void MakePixelPerfect() { }
}

public class tk2dCamera : MonoBehaviour
{
	// The resolution the camera renders at: the screen's.
	public Vector2 TargetResolution { get { return new Vector2(Screen.width, Screen.height); } }
	public void UpdateCameraMatrix() { }
}
