/*
 * Fades scene lights and the ambient colour toward set targets, in stages gated by an event
 * counter. Each Execute call enables the component, claims the LightController of every light
 * entry and the shared ambient ownership, advances eventCounter, and reports back to the
 * CinematicManager. Update then runs NormalLighting every frame, fading entries whose eventNumber
 * is at most eventCounter. It disables itself again once every entry it owns has reached its
 * target.
 */
using UnityEngine;

public class CinematicLights : MonoBehaviour {
	
	public enum LightForm{
		light,
		renderSettings
	}
	
	// Data class for light information
	[System.Serializable]
	public class ObjectInfo{
		public LightForm type;
		public int eventNumber; // Used for determining when to turn on the lights
		public float FadeSpeed; // How quickly the light changes from its current value to its new value
		public float intensity; // intensity if the light
		public float lightLerp; // How close it is to reaching the end
		public bool intensityReached; // Has the light finished fading on or off
		public Light light;
		public Color color;
	}
	private Vector2 LightingPoints;
	private CinematicManager manager; // Manager
	public Transform player;
	public bool lightUpDown;
	
	private int eventCounter;
	/// <summary>
	/// Shared by all instances: only the instance that last executed with an ambient entry fades
	/// RenderSettings.ambientLight.
	/// </summary>
	public static CinematicLights RenderControl; // Who controls the render settings.
	private LightFlicker flicker;
	
	//This is for fading the lights
	public System.Collections.Generic.List<ObjectInfo> instances = new System.Collections.Generic.List<ObjectInfo>(); // use this for scripting
	
	void Awake () {
		// Stays idle until Execute. The CinematicManager must sit on the same GameObject because
		// Execute calls it.
		enabled = false;
		manager = GetComponent<CinematicManager>();
	}
	
	void Start () {
		
	}
	
	void Update () {
		NormalLighting ();
	}
	
	public void Execute(){
		enabled = true;
		
		foreach (ObjectInfo instance in instances) {
			if(instance.type == LightForm.light){
				instance.intensityReached = false;
				LightController controller = instance.light.GetComponent<LightController>();
				if(controller){
					controller.CurrentController = this;
				}
			}else{
				// Claiming ambient control makes any other CinematicLights skip its ambient fades.
				if(instance.type == LightForm.renderSettings && RenderControl != this){
					RenderControl = this;
				}
			}
		}
		
		// After the first Execute the counter is 1, so entries with eventNumber 0 or 1 start
		// fading.
		eventCounter++;
		manager.ExecuteComplete();
	}
	
	private void NormalLighting(){
		// This is what controls the lights fading in or out
		for(int i = 0; i < instances.Count; i++){
			if(instances[i].eventNumber <= eventCounter){
				if((instances[i].type == LightForm.renderSettings && RenderSettings.ambientLight != instances[i].color) ||
				   (instances[i].type == LightForm.light && !instances[i].intensityReached && instances[i].light.intensity != instances[i].intensity)){
					// A FadeSpeed of zero snaps straight to the target and turns the light off if
					// the target is zero.
					if(instances[i].FadeSpeed == 0f){
						if(instances[i].type == LightForm.renderSettings){
							RenderSettings.ambientLight = instances[i].color;
						}else{
							instances[i].light.intensity = instances[i].intensity;
						}
						// Keeps a LightFlicker's baseIntensity equal to the new level.
						flicker = instances[i].light.GetComponent<LightFlicker>();
						if(flicker){
							flicker.baseIntensity = instances[i].light.intensity;
						}
						if(instances[i].intensity == 0f){
							instances[i].light.enabled = false;
						}else{
							instances[i].light.enabled = true;
						}
						instances[i].intensityReached = true;
						
					}else{
						if(instances[i].type == LightForm.light){
							LightController controller = null;
							if(instances[i].light){
								controller = instances[i].light.GetComponent<LightController>();
							}
							// Fades only when this instance owns the light's controller, or when
							// the light has none. A later Execute elsewhere takes the light over.
							if((controller && controller.CurrentController == this) || !controller){
								// FadeSpeed is in intensity units per second and never overshoots.
								// For example, going from 0 to 2 at speed 4 takes 0.5 s, so the
								// equality test below is eventually met.
								instances[i].light.intensity = Mathf.MoveTowards(instances[i].light.intensity, instances[i].intensity, instances[i].FadeSpeed * Time.deltaTime);
								if(instances[i].light && !instances[i].light.enabled){
									if(instances[i].light.intensity != 0){
										instances[i].light.enabled = true;
									}
								}
								if(instances[i].light && instances[i].light.intensity == instances[i].intensity){
									instances[i].intensityReached = true;
									if(instances[i].light){
										if(instances[i].intensity == 0f){
											instances[i].light.enabled = false;
										}
										flicker = instances[i].light.GetComponent<LightFlicker>();
										if(flicker){
											flicker.baseIntensity = instances[i].light.intensity;
										}
									}
								}
							}
						}else{
							if(RenderControl == this){
								// Here FadeSpeed is in seconds: with 2, lightLerp reaches 1 after
								// 2 s. Because it lerps from the current colour, the colour lands
								// exactly on the target at that point.
								instances[i].lightLerp += Time.deltaTime/instances[i].FadeSpeed;
								RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, instances[i].color, instances[i].lightLerp);
								if(instances[i].lightLerp >= 1f){
									instances[i].intensityReached = true;
								}
							}
						}
					}
				}
			}
		}
		// This determines if any lights are still lit so this script doesn't run if it isn't needed to.
		bool allLightsReached = true;
		// Entries with a later eventNumber count too, and lights owned by another controller are
		// ignored.
		foreach (ObjectInfo instance in instances) {
			if(instance.type == LightForm.light){
				LightController controller = instance.light.GetComponent<LightController>();
				if(controller){
					if(controller.CurrentController == this){
						if(!instance.intensityReached){
							allLightsReached = false;
						}
					}
				}else{
					if(!instance.intensityReached){
						allLightsReached = false;
					}
				}
			}else{
				if(instance.type == LightForm.renderSettings){
					if(!instance.intensityReached){
						allLightsReached = false;
					}
				}
			}
		}
		if(allLightsReached){
			enabled = false;
		}
	}
	
	/// <summary>
	/// Only rewinds the counter. Reached flags and enabled stay as they are.
	/// </summary>
	public void DoReset(){
		eventCounter = 0;
	}
}
