/*
 * Reveals a path on a texture by raising its pixels' alpha to full over time. In recording mode
 * (readingFromList false) it grows branches from startingBranches across bright, not yet opaque
 * neighbours, logging each pixel with its step number; in reading mode it replays that log. Update
 * advances steps at the add-pixel rate to queue pixels in pixelsToChange, and fades the queue at
 * applyTextureFramerate. Once adding is done and every queued pixel is opaque, it stops, sorts the
 * particle log and calls the Begin callback once. A parent PixelPathMultiPathTexture, if set,
 * supplies and uploads a shared texture instead of a private copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class PixelPathManager : MonoBehaviour {
	
	// Multi path score texture
	PixelPathMultiPathTexture multiPathTex;
	public PixelPathMultiPathTexture MultiPathTex {
		get { return multiPathTex; }
		set { multiPathTex = value; }
	}
	
	public int PixelsToChangeLeft {
		get { return pixelsToChange.Count; }
	}
	
	//───────────
	// Bools //
	//───────────
	public bool readingFromList = true;
	public bool currentlyRunning;
	bool completedAddingPixels;
	
	float nextAddPixelTime;
	float nextApplyTextureTime;
	float fadeElapsed;
	
	// Adding pixel speed
	public float addPixelsFrameratePlay = 50f;
	public float addPixelsFramerateRecord = 50f;
	public float applyTextureFramerate = 24f;
		
	Texture2D tex;
	
	int listIndex;
	int frame;
	int lastFrame;
	
	public float fadeTime = 1f;
	
	/// <summary>
	/// Compared with the pixel's r+g+b scaled to 0–765; e.g. (0.2, 0.2, 0.1) gives 127.5, below the
	/// default 128, so recording skips it.
	/// </summary>
	[Range(0,765)]
	public int minimumColorThreshold = 128;
	
	public GameObject spawnedParticleEffect;
	int particleListIndex;
	
	public ParticleSystem particle;
	
	public float ppm;
	
	public List<Vector2> startingBranches = new List<Vector2>();

	/// <summary>
	/// Parallel lists: reaching trigger pixel j while recording adds starting pixel j as a new
	/// branch head.
	/// </summary>
	public List<Vector2> newBranchTriggerPixels = new List<Vector2>();
	public List<Vector2> newBranchStartingPixels = new List<Vector2>();

	List<Vector2> currentBranchIndex = new List<Vector2>();
	
	List<Vector2> pixelsToChange = new List<Vector2>();
	
	/// <summary>
	/// Replay log: entry k queues pixel addPixelAtLocation[k] on step addPixelOnFrame[k], with
	/// steps in rising order.
	/// </summary>
	public List<Vector2> addPixelAtLocation = new List<Vector2>();	
	public List<int> addPixelOnFrame = new List<int>();
	
	/// <summary>
	/// Parallel lists; a frame of -1 marks a trigger recording never reached, and replay needs them
	/// sorted by frame.
	/// </summary>
	public List<Vector2> particlePixelTriggers = new List<Vector2>();	
	public List<int> particleTriggeredFrame = new List<int>();
	
	Vector3 startingPoint;
	
	System.Action OnCompletePath;
			
	void Start (){
		
		// Setup texture
		if (multiPathTex == null) { // If multiPath is null, then this is the only script controlling this texture
			// The parent's Awake has already called SetTextureFromParent, so only a standalone
			// path makes its own copy.
			CopyTexture(renderer);
		} 

		// World position of the texture's bottom-left corner, ppm being pixels per unit; e.g.
		// 256x128 at ppm 32 gives 4 units left and 2 down from this object.
		startingPoint = transform.position - new Vector3(tex.width / ppm / 2, tex.height / ppm / 2);
		
		// Recording clears any previous log; replay reads its last step from the final log entry,
		// so the log must not be empty.
		if (readingFromList == false) {
			addPixelAtLocation.Clear();
			addPixelOnFrame.Clear();
			particleTriggeredFrame.Clear();
			
			// Create empty list of trigger frames equal to particle triggers
			for (int i = 0; i < particlePixelTriggers.Count; i++)
				particleTriggeredFrame.Add(-1);
			
			currentBranchIndex.Clear();
			
			if (startingBranches.Count == 0) {
				Debug.LogWarning("Lamplight: PixelPathManager needs at least 1 starting branch to begin recording");
			} else {
				for (int i = 0; i < startingBranches.Count; i++)
					currentBranchIndex.Add(startingBranches[i]);
			}
			
		} else {
			// Get last frame on adding pixels
			lastFrame = addPixelOnFrame[addPixelOnFrame.Count-1];
		}
		
		// Avoids dividing by zero in the alpha step of ChangePixels.
		if (fadeTime == 0) {
			fadeTime = 0.01f;
		}

		SetAddNextPixelTime();
		SetApplyTextureTime();
	}
	
	// Update is called once per frame
	void Update () {
		
		// Return if off
		if (!currentlyRunning)
			return;
		
		// Determine if should add pixels to change 
		if (readingFromList && frame <= lastFrame ||
			!readingFromList && currentBranchIndex.Count > 0) {
			
			// Overshoot carries over, so a long frame runs several steps: at 50 per second with
			// 0.02 left, a 0.05 frame gives -0.03, then -0.01, then 0.01, two steps.
			nextAddPixelTime -= Time.deltaTime;
			
			while (nextAddPixelTime < 0) {
							
				if (readingFromList) {
					ReadNextPixels();
				} else {
					RecordNextPixels();
				}

				SetAddNextPixelTime();
				
				frame ++;
			}
			
		}
		
		
		// Change pixel
		if (pixelsToChange.Count > 0) {
			fadeElapsed += Time.deltaTime;
			if (nextApplyTextureTime < 0) {
				ChangePixels();
			} else {
				nextApplyTextureTime -= Time.deltaTime;
			}
			
		}
		
		
	}
	
	/// <summary>
	/// The parent has already put its shared copy on its renderer, so this path writes into it and
	/// leaves uploading to the parent.
	/// </summary>
	public void SetTextureFromParent (PixelPathMultiPathTexture parentTexture) {
		multiPathTex = parentTexture;
		tex = (Texture2D)transform.parent.renderer.material.GetTexture(0);
	}
	
	void RecordNextPixels () {
		
		// Find next pixels to change from current branch pixel list
		for (int i = currentBranchIndex.Count-1; i >= 0; i--) {
			pixelsToChange.Add(currentBranchIndex[i]);
			
			addPixelAtLocation.Add(currentBranchIndex[i]);
			addPixelOnFrame.Add(frame);
						
			// Check if should add particle 
			for (int j = 0; j < particlePixelTriggers.Count; j++) {
				if (particlePixelTriggers[j] == currentBranchIndex[i])
					particleTriggeredFrame[j] = frame;
			}
			
			// Check if should add new branch
			for (int j = 0; j < newBranchTriggerPixels.Count; j++) {
				
				if (newBranchTriggerPixels[j] == currentBranchIndex[i]) 
					currentBranchIndex.Add(newBranchStartingPixels[j]);
				
			}
			
			GoToNextPixel(i);
			
		}
		
		if (currentBranchIndex.Count == 0)
			completedAddingPixels = true;
	}
	
	void ReadNextPixels () {
						
		// Find next pixels to change
		while (listIndex < addPixelOnFrame.Count && addPixelOnFrame[listIndex] == frame) {
			pixelsToChange.Add(addPixelAtLocation[listIndex]);
						
			listIndex ++;
			
			if (listIndex == addPixelOnFrame.Count)
				completedAddingPixels = true;
		}
		
		// Spawn particles
		while (particleListIndex < particleTriggeredFrame.Count && particleTriggeredFrame[particleListIndex] < 0)
			particleListIndex ++;
		while (particleListIndex < particleTriggeredFrame.Count && particleTriggeredFrame[particleListIndex] == frame) {
			// Spawns at the trigger pixel's centre, half a pixel in from its corner, and destroys
			// it after two seconds.
			GameObject particle = (GameObject)Instantiate(spawnedParticleEffect, 
				startingPoint + new Vector3(particlePixelTriggers[particleListIndex].x / ppm + 0.5f / ppm, 
					particlePixelTriggers[particleListIndex].y / ppm + 0.5f / ppm), 
				Quaternion.identity);
			
			Destroy(particle, 2f);
			
			particleListIndex ++;
		}
		
	}
	
	void ChangePixels () {
		
		// Backward so removing a finished pixel does not skip the next.
		for (int i = pixelsToChange.Count-1; i >= 0; i --) {
			
			Color newColour = tex.GetPixel((int)pixelsToChange[i].x, (int)pixelsToChange[i].y);
			// Each call adds the time since the last call over fadeTime, so a pixel takes fadeTime
			// seconds to reach full alpha.
			newColour.a = Mathf.Clamp (newColour.a + (fadeElapsed / fadeTime), 0f, 1f);
			tex.SetPixel((int)pixelsToChange[i].x, (int)pixelsToChange[i].y, newColour);
						
			// A pixel leaves the queue only when alpha clamps to exactly 1, emitting one particle
			// at its centre if a system is set.
			if (newColour.a == 1f) {
				
				if (particle != null) {
					particle.Emit(
					startingPoint
					+ new Vector3(pixelsToChange[i].x / ppm + 0.5f / ppm, 
					pixelsToChange[i].y / ppm + 0.5f / ppm),
					Vector2.zero, 1f/ppm, 1.0f, new Color(62f,59f,12f));
				}
				
				pixelsToChange.RemoveAt(i);
				
				// Fires on the last pixel to finish once adding is done; clearing the callback
				// makes it run once.
				if (completedAddingPixels && pixelsToChange.Count == 0) {
					currentlyRunning = false;
				
					OrganiseParticleLists();
					
					if (OnCompletePath != null) {
						OnCompletePath();
						OnCompletePath = null;
					}
					
				}
			}
		}
		// On the final run the private upload also marks the texture no longer readable, so script
		// can no longer read or write its pixels.
		fadeElapsed = 0;

		// Apply if it is not part of a multipath texture (in which caase the parent texture will do it)
		if (multiPathTex == null)
			tex.Apply(false, !currentlyRunning);
		 
		
		SetApplyTextureTime();
	}
	
	/// <summary>
	/// Keeps neighbours bright enough, not opaque, not already a head and not queued; the first
	/// replaces head index, the rest become new heads, and with none the branch ends.
	/// </summary>
	void GoToNextPixel (int index) {
		
		// Get adjacent pixels
		List<Vector2> adjacentPixels = GetAdjacentPixels(index);
		
		// Remove pixels that are below the threshold
		for (int i = adjacentPixels.Count-1; i >= 0; i--) {
			Color c = tex.GetPixel((int)adjacentPixels[i].x,(int) adjacentPixels[i].y);
			if (c.r * 255 + c.g * 255 + c.b * 255 < minimumColorThreshold || c.a == 1f)
				adjacentPixels.RemoveAt(i);
		}
		
		// Remove pixels already a part of a branch
		for (int i = adjacentPixels.Count-1; i >= 0; i--) {
			for (int j = 0; j < currentBranchIndex.Count; j++) {
				if (adjacentPixels[i] == currentBranchIndex[j]) {
					adjacentPixels.RemoveAt(i);
					break;
				}
			}
		}
		
		// Remove pixels already queued to change
		for (int i = adjacentPixels.Count-1; i >= 0; i--) {
			for (int j = 0; j < pixelsToChange.Count; j++) {
				if (adjacentPixels[i] == pixelsToChange[j]) {
					adjacentPixels.RemoveAt(i);
					break;
				}
			}
		}
		
		if (adjacentPixels.Count > 1) {
			currentBranchIndex[index] = adjacentPixels[0];
			for (int i = 1; i < adjacentPixels.Count; i ++) {
				currentBranchIndex.Add (adjacentPixels[i]);
			}
		} else if (adjacentPixels.Count == 1) {
			currentBranchIndex[index] = adjacentPixels[0];
		} else {
			currentBranchIndex.RemoveAt(index);
		} 
				
	}
	
	
	void CopyTexture(Renderer rend) {
		Texture2D startTex = (Texture2D)rend.material.GetTexture(0);
		
		tex = new Texture2D(startTex.width, startTex.height, TextureFormat.ARGB32, false);
		Color[] pix = startTex.GetPixels();
		tex.SetPixels(pix);
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.filterMode = FilterMode.Point;
		tex.mipMapBias = 0;
		tex.Apply(false);
		
		rend.material.SetTexture(0, tex);
	}
	
	/// <summary>
	/// Up to eight neighbours clipped at the edges, ordered left, up-left, down-left, right,
	/// up-right, down-right, up, down; e.g. (0,0) yields right, up-right and up.
	/// </summary>
	List<Vector2> GetAdjacentPixels (int index) {
		
		List<Vector2> adjacentPixels = new List<Vector2>();
			
		int maxX = tex.width-1;
		int maxY = tex.height-1;
		
		bool left = currentBranchIndex[index].x > 0;
		bool right = currentBranchIndex[index].x < maxX;
		bool down = currentBranchIndex[index].y > 0;
		bool up = currentBranchIndex[index].y < maxY;
		
		if (left) {
			adjacentPixels.Add(new Vector2(currentBranchIndex[index].x-1, currentBranchIndex[index].y));
			
			if (up) 
				adjacentPixels.Add(new Vector2(currentBranchIndex[index].x-1, currentBranchIndex[index].y+1));
			
			
			if (down) 
				adjacentPixels.Add(new Vector2(currentBranchIndex[index].x-1, currentBranchIndex[index].y-1));
			
		}
		
		if (right) {
			adjacentPixels.Add(new Vector2(currentBranchIndex[index].x+1, currentBranchIndex[index].y));
			
			if (up) 
				adjacentPixels.Add(new Vector2(currentBranchIndex[index].x+1, currentBranchIndex[index].y+1));
			
			
			if (down)
				adjacentPixels.Add(new Vector2(currentBranchIndex[index].x+1, currentBranchIndex[index].y-1));
		}
		
		if (up) 
			adjacentPixels.Add(new Vector2(currentBranchIndex[index].x, currentBranchIndex[index].y+1));
		
		
		if (down) 
			adjacentPixels.Add(new Vector2(currentBranchIndex[index].x, currentBranchIndex[index].y-1));
		
		
		
		return adjacentPixels;
	}
	
	/// <summary>
	/// Selection-sorts triggers by frame, moving each pixel with its frame; -1 entries come first
	/// and ties keep their order.
	/// </summary>
	void OrganiseParticleLists() {
		if (readingFromList || particleTriggeredFrame.Count == 0)
			return;
		
		List<int> newTriggeredFrame = new List<int>();
		List<Vector2> newPixelTriggers = new List<Vector2>();
		while (particleTriggeredFrame.Count > 0) {
			
			// Find minimum value
			int index = 0;
			for (int i = 1; i < particleTriggeredFrame.Count; i ++) {
				if (particleTriggeredFrame[i] < particleTriggeredFrame[index])
					index = i;
			}
			
			newTriggeredFrame.Add(particleTriggeredFrame[index]);
			newPixelTriggers.Add(particlePixelTriggers[index]);
			
			particleTriggeredFrame.RemoveAt(index);
			particlePixelTriggers.RemoveAt(index);
			
		}
		
		particlePixelTriggers = newPixelTriggers;
		particleTriggeredFrame = newTriggeredFrame;
		
	}
	
	// Fill pixels that haven't been completed when path disable (ie. when broken by dark zone)
	public void AutoComplete () {
		// Makes every logged pixel opaque at once, reached by the fade or not.
		for (int i = 0; i < addPixelAtLocation.Count; i ++) {
			
			Color newColour = tex.GetPixel((int)addPixelAtLocation[i].x, (int)addPixelAtLocation[i].y);
			newColour.a = 1f;
			tex.SetPixel((int)addPixelAtLocation[i].x, (int)addPixelAtLocation[i].y, newColour);
		}
		
		// Apply if it is not part of a multipath texture (in which caase the parent texture will do it)
		if (multiPathTex == null)
			tex.Apply(false, true);
		else {
			multiPathTex.Initiate();
		}
		
	}

	
	/// <summary>
	/// Adds rather than assigns, so leftover time carries over and the average rate holds.
	/// </summary>
	void SetAddNextPixelTime () {
		
		if (readingFromList)
			nextAddPixelTime += 1f / addPixelsFrameratePlay;
		else
			nextAddPixelTime += 1f / addPixelsFramerateRecord;
	}
	
	void SetApplyTextureTime () {
		nextApplyTextureTime += 1f / applyTextureFramerate;
	}

	/// <summary>
	/// The callback is added, not replaced, so calling Begin twice before completion runs it twice.
	/// </summary>
	public void Begin (System.Action CompleteFeedback) {
		currentlyRunning = true;
		
		if (multiPathTex != null)
			multiPathTex.Initiate();
		
		OnCompletePath += CompleteFeedback;
	}
}
