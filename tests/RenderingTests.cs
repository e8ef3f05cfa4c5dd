/*
 * Each test starts from a reset engine and screen. The first test builds a scene with three
 * cameras and an eraser whose box covers part of the view. It then sends the render callback and
 * reads the screen region the eraser's script wrote into its material. The second test
 * instantiates two copies of a prefab with an animated material. It changes one copy's hue and
 * checks that the other copy and the prefab keep theirs.
 */
using UnityEngine;
using Xunit;

public class RenderingTests
{
	public RenderingTests()
	{
		Engine.Reset();
		Screen.Reset();
	}

	[Fact]
	public void EraserGivesItsShaderTheScreenRegionItsBoxCoversOnTheMainCamera()
	{
		GameObject eraser = null;
		Engine.Build(() =>
		{
			// Only the last camera is both tagged MainCamera and enabled, and the expected values
			// below come from its position (-1, 1) and size 5.
			new GameObject("Other Camera").AddComponent<Camera>();
			GameObject off = new GameObject("Switched Off");
			off.tag = "MainCamera";
			off.AddComponent<Camera>().enabled = false;
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>().orthographicSize = 5f;
			cam.transform.position = new Vector3(-1f, 1f, -10f);

			eraser = new GameObject("Eraser");
			eraser.transform.position = new Vector3(1f, 0f, 0f);
			eraser.AddComponent<MeshRenderer>();
			eraser.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			eraser.AddComponent<EraserShaderScript>();
		});
		Engine.Frame();

		eraser.SendMessage("OnWillRenderObject");

		// 1280x720 screen: the view is 5 * 16/9 units each side of x = -1 and 5 units each side of y = 1.
		Vector4 min = eraser.renderer.material.GetVector("MinScreenUV");
		Vector4 max = eraser.renderer.material.GetVector("MaxScreenUV");
		Assert.Equal(0.55625f, min.x, 4);
		Assert.Equal(0.3f, min.y, 4);
		Assert.Equal(0.66875f, max.x, 4);
		Assert.Equal(0.5f, max.y, 4);
	}

	[Fact]
	public void AnimatedMaterialChangesOnlyTheCopyThatAnimatesIt()
	{
		GameObject prefab = Engine.NewPrefab("Eye");
		prefab.AddComponent<MeshRenderer>().sharedMaterial.SetFloat("_Hue", 0.9f);
		prefab.AddComponent<AnimateMaterialProperties>().hue = 0.9f;
		GameObject a = (GameObject)Object.Instantiate(prefab);
		GameObject b = (GameObject)Object.Instantiate(prefab);
		GameObject plain = new GameObject("Plain");
		plain.AddComponent<MeshRenderer>();
		AnimateMaterialProperties plainAnim = plain.AddComponent<AnimateMaterialProperties>();

		// Only copy a is changed, so b keeping 0.9 shows each copy's material is its own.
		a.GetComponent<AnimateMaterialProperties>().hue = 0.25f;
		Engine.Frame();

		Assert.Equal(0.25f, a.renderer.material.GetFloat("_Hue"));
		Assert.Equal(0.9f, b.renderer.material.GetFloat("_Hue"));
		Assert.Equal(0.9f, prefab.renderer.sharedMaterial.GetFloat("_Hue"));
		// A material with neither animated property switches the script off.
		Assert.False(plainAnim.enabled);
		Assert.Empty(Engine.exceptions);
	}
}
