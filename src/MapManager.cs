/*
 * Runs the in-game phone menu: an area-select strip plus map, inventory and memory screens. Start
 * finds the menu's scene children by path and builds Section and MapSelectableIcon records from
 * save data. Update sends input to the handler for the current MapStates value, while
 * ChangeScreen, StaticScreen and ChangingScreen drive a fade-and-outline sequence that calls
 * ChangeMapState partway through to set up the next screen. Other scripts report progress through
 * EnteredSection, HitCheckpoint, CollectedChip and the notification setters, and open the menu for
 * fast travel or item requests. Map scrolling moves an unsnapped position that is snapped to a
 * pixel grid before it reaches the sections transform.
 */
#pragma warning disable 0168
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

public class MapManager : MonoBehaviour
{
	//Demo
	public bool demoMap;
	/// <summary>
	/// Copied from GameStats in Start. When it is true, or demoMap is set, Start stops right after
	/// finding the camera and Update returns at once, so the remaining references stay unset.
	/// </summary>
	private bool deathrunActive;
	//Outlines
	private tk2dSlicedSprite areaSelectOutline;
	//Area Select
	private Renderer hubLockIcon;
	private Renderer muralLockIcon;
	private ParticleSystem mapParticleSystem;
	private ParticleSystem inventoryParticleSystem;
	private ParticleSystem memoryParticleSystem;
	//Effects
	public GameObject unseenQuestEffect;
	public GameObject unseenItemEffect;
	public GameObject unseenLoreEffect;
	//Player Controller
	private Camera mainCam;
	public PlayerController playerController;
	public PlayerMechanics playerMechanics;
	private PlayerInventory playerInventory;
	/// <summary>
	/// Set by each open path so that the next Update skips transitions and screen handlers and
	/// clears it. Screen handlers first run one frame after the menu opens.
	/// </summary>
	private bool enabledThisFrame = false;
	//Unlock Status'
	public bool inventoryUnlocked = false;
	public bool memoryUnlocked = false;
	public bool hubUnlocked = false;
	public bool muralRoomUnlocked = false;
	//Narrative Room
	public bool narrativeLevel = false;
	public bool mainHubMap;
	private bool fastTravelEnabled;
	private bool fastTravelOptionSelectEnabled = false;
	public bool gotMap = true;
	public bool inLevelMap = true;
	public bool mapAccessible = true;
	/// <summary>
	/// False while the menu was opened for fast travel or for an item request. In that case Update
	/// does not run ChoseArea, and Cancel closes the menu instead of returning to area select.
	/// </summary>
	private bool allowAreaSelection = true;
	private bool gamePaused = false;
	/// <summary>
	/// Name of the item a SideNarrative is waiting for, or empty when no request is pending. While
	/// it is set, inventory Select compares the slot's item against it, and closing the menu
	/// reports failure to the waiting narrative.
	/// </summary>
	private string itemToLocate = string.Empty;
	//State
	private SideNarrative waitingSideNarrative;
	//Map Level Name
	public string mapLevelName = "Gen1Core1";
	//Inputs
	private float inputDelay = 0f;
	//Movement
	private Vector3 remainder = Vector3.zero;
	/// <summary>
	/// Seconds left before cursor input can scroll the map again. It is set to 0.25 when the view
	/// starts snapping onto a newly hovered icon.
	/// </summary>
	private float movementLock = 0f;
	/// <summary>
	/// Target x and y for virtualSectionsPos. MoveMapCamTowardsTarget eases toward them, and
	/// BamfMapCamToTarget jumps straight to them.
	/// </summary>
	private float sectionsTargetX;
	private float sectionsTargetY;
	/// <summary>
	/// Unsnapped position of the sections container. The transform receives this value minus its
	/// remainder on the PIXEL_PERFECT_UNIT grid, so fractional movement builds up here instead of
	/// being dropped each frame.
	/// </summary>
	private Vector3 virtualSectionsPos;
	private Transform sectionsTransform;
	/// <summary>
	/// False while the view is sliding onto a newly hovered icon. MoveAroundMap ignores input until
	/// MoveMapCamTowardsTarget or SetupMap sets it back to true.
	/// </summary>
	private bool sectionsReachedIconTarget = true;
	/// <summary>
	/// Box around all section sprites and notification icons, built by CalculateMapBounds. Its
	/// extents limit how far MoveAroundMap lets the map scroll.
	/// </summary>
	private Bounds mapBounds = new Bounds();
	/// <summary>
	/// Offset from the bounds centre to the sections transform. It lets the bounds centre follow
	/// the transform as the map scrolls.
	/// </summary>
	private Vector3 mapOffCentre = Vector3.zero;
	/// <summary>
	/// Grid step used to snap the sections transform. 0.015625 is 1/64 of a unit.
	/// </summary>
	private const float PIXEL_PERFECT_UNIT = 0.015625f;
	/// <summary>
	/// While true, MoveMapCamTowardsTarget moves only virtualSectionsPos and leaves the visible
	/// sections transform where it is.
	/// </summary>
	private bool overlappingIcon = false;
	//Cursor
	private tk2dSpriteAnimator cursor;
	/// <summary>
	/// Fixed point where the crosshair sits, with z forced to 0. The map moves underneath it; the
	/// cursor itself does not move.
	/// </summary>
	private Vector3 cursorPosition = Vector3.zero;
	/// <summary>
	/// Scroll speed. It grows while a direction is held and stays between 2 and 20.
	/// </summary>
	private float cursorSpeed = 2f;
	private float dontResetTimer = 0.25f; // A timer before it resets its speed if you let go fast enough.
	//Primary Quest Pointer
	private Transform primaryQuestPointer;
	private Transform primaryQuestPointerIcon;
	private tk2dSprite primaryQuestPointerIconSprite;
	private tk2dSprite primaryQuestPointerArrowSprite;
	//Current Section Pointer
	private Transform currentSectionPointer;
	private Transform currentSectionPointerIcon;
	private tk2dSprite currentSectionPointerIconSprite;
	private tk2dSprite currentSectionPointerArrowSprite;
	//Text
	private tk2dTextMesh arrowText;
	private tk2dTextMesh selectText;
	private tk2dTextMesh cancelText;
	private tk2dTextMesh titleText;
	//Map
	private tk2dTextMesh levelGemsText;
	private tk2dTextMesh levelCoinsText;
	private tk2dTextMesh mapPrimaryQuestTitle;
	private tk2dTextMesh mapPrimaryQuestDescription;
	//Map Selection Details
	private tk2dSprite mapSelectionIcon;
	private tk2dTextMesh mapSelectionTitle;
	private tk2dTextMesh mapSelectionDescription;
	//Inventory
	private tk2dTextMesh selectedItemNameText;
	private tk2dTextMesh selectedItemDescText;
	private tk2dSprite selectedItemSprite;
	//Area Selected Sprites
	private tk2dSprite areaSelectIcon;
	private tk2dSprite areaMapSprite;
	private tk2dSprite areaInventorySprite;
	private tk2dSprite areaInventoryLockSprite;
	private tk2dSprite areaMemorySprite;
	private tk2dSprite areaMemoryLockSprite;
	private tk2dSprite areaHubSprite;
	private tk2dSprite areaMuralRoomSprite;
	//Sprite Animations
	private Renderer selectButton;
	private tk2dSpriteAnimator arrowButton;
	private tk2dSpriteAnimator cancelButton;
	//Storage
	public List<Section> sections = new List<Section>();
	private int currentFastTravelSection = 0;
	/// <summary>
	/// Index into sections, not a sectionID. EnteredSection converts scene IDs to this index.
	/// </summary>
	public int currentSectionIndex = 0;
	/// <summary>
	/// Names of checkpoints already reached, loaded from the save in Start. HitCheckpoint appends
	/// to it, and Section.CollectedChip searches it.
	/// </summary>
	private List<string> fastTravelCheckpointNames = new List<string>();
	private List<Section> availableFastTravelLocations = new List<Section>();
	//Iconic Item
	public tk2dSprite iconicItemSprite;
	//Map Icons
	private List<tk2dSprite> notificationIcons = new List<tk2dSprite>();
	/// <summary>
	/// Every hoverable map icon. Start adds them in this order: the iconic item, then notification
	/// icons, then each section's gem, checkpoint and challenge-room icons.
	/// IsCursorOverlappingActiveIcon picks the first active icon in this order that lies under the
	/// cursor.
	/// </summary>
	private List<MapSelectableIcon> selectableMapIcons = new List<MapSelectableIcon>();
	/// <summary>
	/// Index into selectableMapIcons of the hovered icon, or -1 when nothing is hovered.
	/// </summary>
	private int currentlySelectedIconIndex = -1;
	/// <summary>
	/// Index into selectableMapIcons of the active primary-quest icon, or -1. While it is -1, the
	/// quest pointer is hidden and neither flashes nor turns.
	/// </summary>
	private int currentPrimaryQuestIndex = -1;
	//Inventory
	private List<GameStats.InventoryItem> inventoryItems = new List<GameStats.InventoryItem>();
	private List<tk2dSprite> inventorySprites = new List<tk2dSprite>();
	private float errorTimer = 0f;
	/// <summary>
	/// Selected inventory slot, 0 to 15, in a grid four slots wide.
	/// </summary>
	private int currentInventoryIndex = 0;
	private Transform inventorySelectSprite;
	private tk2dSprite itemNotificationSprite;
	private tk2dTextMesh itemNotificationText;
	private TextAsset itemDescFile;
	//Quests
	private TextAsset questFile;
	//Memory
	private TextAsset loreFile;
	private Transform memorySelectSprite;
	/// <summary>
	/// Memory screen selection. Both values are 1-based: plate 1 to 8 and gem slot 1 to 8.
	/// </summary>
	private int plateNumberSelected = 1;
	private int gemNumberSelected = 1;
	/// <summary>
	/// False while the player scrolls plates, true while the player picks gems on the chosen plate.
	/// </summary>
	private bool selectingGems = false;
	private tk2dTextMesh loreText;
	private tk2dTextMesh plateNameText;
	/// <summary>
	/// Lore for the eight slots of the plate on screen, indexed by slot minus 1. Slots whose gem is
	/// not collected hold a placeholder line.
	/// </summary>
	private string[] loreTextArray = new string[8];
	//Unseen Content
	private List<string> unseenQuests = new List<string>();
	private List<string> unseenItems = new List<string>();
	private List<string> unseenLore = new List<string>();
	/// <summary>
	/// What a notification asked the menu to focus on: a notification icon name, an item name, or a
	/// gem name containing Plate and Slot digits. "None" means no focus, and each setup method
	/// resets it once it has used it.
	/// </summary>
	private string popupContent = string.Empty;
	//Adjusting Screens
	private MapStates newMapState;
	/// <summary>
	/// Current step of the per-screen transition run by ChangingScreen. Update handles screen input
	/// only while this is None.
	/// </summary>
	private ChangingScreenStates changingScreenState = ChangingScreenStates.OpeningOutlines;
	/// <summary>
	/// Scale factor from 0 to 1 applied to the current screen's outlines during the transition.
	/// </summary>
	private float changingScreenOutlineLerp = 0f;
	/// <summary>
	/// Objects faded by ChangingScreen. SetChangingScreenFadeSprites rebuilds these lists for each
	/// screen.
	/// </summary>
	private List<tk2dSprite> changingScreenSprites = new List<tk2dSprite>();
	private List<TextMesh> changingScreenTextMeshes = new List<TextMesh>();
	private List<tk2dTextMesh> changingScreenTKTextMeshes = new List<tk2dTextMesh>();
	/// <summary>
	/// Step of the frame transition in StaticScreen. It fades the static objects and scales
	/// staticOutlineSprites, and it starts only when the menu opens or closes.
	/// </summary>
	private ChangingScreenStates staticScreenState = ChangingScreenStates.OpeningOutlines;
	private float staticScreenOutlineLerp = 0f;
	private List<tk2dSprite> staticScreenSprites = new List<tk2dSprite>();
	private List<TextMesh> staticScreenTextMeshes = new List<TextMesh>();
	private List<tk2dTextMesh> staticScreenTKTextMeshes = new List<tk2dTextMesh>();
	/// <summary>
	/// Object and outline groups for each screen, gathered in Start. Start scales the outline
	/// arrays to zero so every screen starts closed.
	/// </summary>
	private List<GameObject> staticObjects = new List<GameObject>();
	private tk2dSlicedSprite[] staticOutlineSprites = new tk2dSlicedSprite[0];
	private List<GameObject> areaSelectObjects = new List<GameObject>();
	private List<GameObject> inventoryObjects = new List<GameObject>();
	private tk2dSlicedSprite[] inventoryOutlineSprites = new tk2dSlicedSprite[0];
	private List<GameObject> mapObjects = new List<GameObject>();
	private List<tk2dSlicedSprite> mapOutlineSprites = new List<tk2dSlicedSprite>();
	/// <summary>
	/// Current screen. Disabled means the menu is closed, and Update then only watches for the map
	/// button.
	/// </summary>
	private MapStates mapState = MapStates.Disabled;
	public List<GameObject> memoryObjects = new List<GameObject>();
	private tk2dSlicedSprite[] memoryOutlineSprites = new tk2dSlicedSprite[0];
	//Narrative
	private HubLevelSelect hubLevelSelect;
	//Hard Mode Chip Icons
	public GameObject plateNavigateArrow1;
	public GameObject plateNavigateArrow2;

	/// <summary>
	/// Raised by ChangeMapState after the matching screen has been set up, while its objects are
	/// still transparent.
	/// </summary>
	public Action EnteredMapArea;
	public Action EnteredInventoryArea;
	public Action EnteredMemoryArea;


	//Screen Transitions
	private enum ChangingScreenStates
	{
		/// <summary>
		/// Steps of a screen change in the order they run: FadingObjectsOut, ClosingOutlines,
		/// OpeningOutlines, FadingObjectsIn, then None.
		/// </summary>
		FadingObjectsOut,
		ClosingOutlines,
		OpeningOutlines,
		FadingObjectsIn,
		None
	}

	/// <summary>
	/// The menu's screens. Disabled is the closed state.
	/// </summary>
	public enum MapStates
	{
		AreaSelect,
		Map,
		Inventory,
		Memory,
		Disabled
	}

	/// <summary>
	/// Names for the saved section states Section keeps as ints that let the player fast travel
	/// there: its checkpoint was hit, with the gem still there (2) or with no gem left (4).
	/// </summary>
	public enum SectionState
	{
		CheckPointFound = 2,
		Unlocked = 4
	}

	/// <summary>
	/// Not really map sections, specific to a single map.
	/// </summary>
	[System.Serializable]
	public class Section
	{
		/// <summary>
		/// Scene number used in child names ("Section" + sectionID) and in save keys.
		/// UpdateMapSelectionInformation indexes sections with sectionID - 1, so the section with
		/// ID n needs to sit at index n - 1.
		/// </summary>
		public int sectionID;
		/// <summary>
		/// Saved progress: 0 unvisited, 1 entered with a gem present, 2 as 1 with the checkpoint
		/// hit, 3 entered with no gem left, 4 as 3 with the checkpoint hit. Entering moves 0 to 1
		/// or 3, a checkpoint hit moves 1 or 3 up by one, and collecting the gem sets 3 or 4.
		/// </summary>
		public int state;
		public Chip chip;
		public tk2dSprite mapSprite;
		public Checkpoint assignedCheckpoint;
		public tk2dSprite chipMapSprite;
		public tk2dSprite checkpointMapSprite;
		public ChallengeRoomTrigger chalRoom;
		public tk2dSprite chalRoomMapSprite;
		/// <summary>
		/// Challenge-room level name used when the map is not a level map, where there is no
		/// ChallengeRoomTrigger to read it from.
		/// </summary>
		public string chalRoomName = string.Empty;
		
		private MapManager mapManager;
		
		/// <summary>
		/// Reads the saved state, finds this section's sprite and its checkpoint, gem and
		/// challenge-room child sprites, shows what the state allows, and registers a selectable
		/// icon for each child sprite found. In a level map a child sprite is looked up only when
		/// the matching scene object is assigned; other maps use whichever child sprites exist.
		/// Icons are registered even when hidden, with active matching the renderer, so later calls
		/// can switch them on by name. Must run after the owner's sectionsTransform is set, because
		/// icon positions are stored relative to it.
		/// </summary>
		public void Init(string levelName, MapManager map)
		{
			mapManager = map;
			// Example key: level Gen1Core1 with ID 3 reads Gen1Core1_MAP_3.
			state = GameStats.stats.save.CheckSection(levelName + "_MAP_" + sectionID, 0);
			mapSprite = map.transform.FindChild("Sections/Section" + sectionID).GetComponent<tk2dSprite>();
			if (mapManager.inLevelMap)
			{
				if (assignedCheckpoint)
				{
					if (mapSprite.transform.FindChild("Section" + sectionID + "Checkpoint"))
					{
						checkpointMapSprite = mapSprite.transform.FindChild("Section" + sectionID + "Checkpoint").GetComponent<tk2dSprite>();
					}
					else
					{
						Debug.LogWarning("Lamplight: Map Section (ID: " + sectionID + ") has a CP but no CP sprite");
					}
				}
				else
				{
					checkpointMapSprite = null;
				}
				if (chip)
				{
					if (mapSprite.transform.FindChild("Section" + sectionID + "Gem"))
					{
						chipMapSprite = mapSprite.transform.FindChild("Section" + sectionID + "Gem").GetComponent<tk2dSprite>();
					}
					else
					{
						Debug.LogWarning("Lamplight: Map Section has a Gem but no Gem sprite");
					}
				}
				else
				{
					chipMapSprite = null;
				}
				if (chalRoom)
				{
					if (mapSprite.transform.FindChild("Section" + sectionID + "ChallengeRoom"))
					{
						chalRoomMapSprite = mapSprite.transform.FindChild("Section" + sectionID + "ChallengeRoom").GetComponent<tk2dSprite>();
					}
					else
					{
						Debug.LogWarning("Lamplight: Map Section has a Chal Room but no Chal Room sprite");
					}
				}
				else
				{
					chalRoomMapSprite = null;
				}
			}
			else
			{
				if (mapSprite.transform.FindChild("Section" + sectionID + "Checkpoint"))
				{
					checkpointMapSprite = mapSprite.transform.FindChild("Section" + sectionID + "Checkpoint").GetComponent<tk2dSprite>();
				}
				else
				{
					checkpointMapSprite = null;
				}
				if (mapSprite.transform.FindChild("Section" + sectionID + "Gem"))
				{
					chipMapSprite = mapSprite.transform.FindChild("Section" + sectionID + "Gem").GetComponent<tk2dSprite>();
				}
				else
				{
					chipMapSprite = null;
				}
				if (mapSprite.transform.FindChild("Section" + sectionID + "ChallengeRoom"))
				{
					chalRoomMapSprite = mapSprite.transform.FindChild("Section" + sectionID + "ChallengeRoom").GetComponent<tk2dSprite>();
				}
				else
				{
					chalRoomMapSprite = null;
				}
			}

			// State 0 hides the section sprite. Otherwise the challenge room is shown, the gem in
			// states 1 and 2, and the checkpoint in states 2 and 4.
			if (state == 0)
			{
				mapSprite.renderer.enabled = false;
			}
			else
			{
				mapSprite.renderer.enabled = true;
				if (chalRoomMapSprite)
				{
					chalRoomMapSprite.renderer.enabled = true;
				}
				if (state == 1 || state == 2)
				{
					if (chipMapSprite != null)
					{
						chipMapSprite.renderer.enabled = true;
					}
				}
				if (state == 2 || state == 4)
				{
					if (!checkpointMapSprite)
					{
						Debug.LogWarning("Lamplight: No Checkpoint Map Sprite Assigned (Section " + sectionID + ")");
					}
					else
					{
						checkpointMapSprite.renderer.enabled = true;
					}
				}
			}

			// Icon centres are stored relative to the sections container (world position minus its
			// x and y), so they stay valid while the container scrolls. iconSection is sectionID -
			// 1.
			if (chipMapSprite != null)
			{
				MapSelectableIcon newIcon = new MapSelectableIcon("Section" + sectionID + "Gem", sectionID - 1, MapManager.MapSelectableIcon.IconType.Gem, mapManager.WorldPosition(chipMapSprite.transform) - new Vector3(map.sectionsTransform.position.x, map.sectionsTransform.position.y, 0), chipMapSprite.GetBounds().size, chipMapSprite.renderer.enabled);
				mapManager.AddSelectableIcon(newIcon);
				chipMapSprite.color = GameStats.stats.GetGemColorFromLevelName(levelName);
			}
			if (checkpointMapSprite != null)
			{
				MapSelectableIcon newIcon = new MapSelectableIcon("Section" + sectionID + "Checkpoint", sectionID - 1, MapManager.MapSelectableIcon.IconType.Checkpoint, mapManager.WorldPosition(checkpointMapSprite.transform) - new Vector3(map.sectionsTransform.position.x, map.sectionsTransform.position.y, 0), checkpointMapSprite.GetBounds().size, checkpointMapSprite.renderer.enabled);
				mapManager.AddSelectableIcon(newIcon);
			}
			if (chalRoomMapSprite)
			{
				MapSelectableIcon newIcon = new MapSelectableIcon("Section" + sectionID + "ChallengeRoom", sectionID - 1, MapManager.MapSelectableIcon.IconType.ChallengeRoom, mapManager.WorldPosition(chalRoomMapSprite.transform) - new Vector3(map.sectionsTransform.position.x, map.sectionsTransform.position.y, 0), chalRoomMapSprite.GetBounds().size, chalRoomMapSprite.renderer.enabled);
				mapManager.AddSelectableIcon(newIcon);
			}
		}


		/// <summary>
		/// Changes something only on the first visit (state 0). The section and its challenge room
		/// become visible, and the state becomes 1 if a gem is assigned or 3 if not, then is saved.
		/// Later visits and demo maps return without changes.
		/// </summary>
		public void EnteredThisSection()
		{
			if (!mapManager || mapManager.demoMap)
			{
				return;
			}
			if (state == 0)
			{
				mapSprite.renderer.enabled = true;
				if (chalRoomMapSprite)
				{
					chalRoomMapSprite.renderer.enabled = true;
					mapManager.SetSelectableIconActive("Section" + sectionID + "ChallengeRoom", true);
				}

				if (chip)
				{
					state = 1;
					if (chipMapSprite)
					{
						chipMapSprite.renderer.enabled = true;
						mapManager.SetSelectableIconActive("Section" + sectionID + "Gem", true);
					}
				}
				else
				{
					state = 3;
				}
				// Saved under the loaded scene's name. Start copies that name into mapLevelName
				// for level maps, so Init reads the same key on the next load.
				GameStats.stats.save.SetSection(Application.loadedLevelName + "_MAP_" + sectionID, state);
			}
		}

		/// <summary>
		/// With the gem gone, the state becomes 3, or 4 when the section's checkpoint is already in
		/// the fast-travel list. Example: state 2 with its checkpoint named in
		/// fastTravelCheckpointNames becomes 4. The gem sprite and its icon are then hidden.
		/// </summary>
		public void CollectedChip()
		{
			state = 3;
			if (assignedCheckpoint)
			{
				for (int i = 0; i < mapManager.fastTravelCheckpointNames.Count; i++)
				{
					if (assignedCheckpoint.Name == mapManager.fastTravelCheckpointNames[i])
					{
						state = 4;
					}
				}
			}
			GameStats.stats.save.SetSection(Application.loadedLevelName + "_MAP_" + sectionID, state);
			if (chipMapSprite != null)
			{
				chipMapSprite.renderer.enabled = false;
				mapManager.SetSelectableIconActive("Section" + sectionID + "Gem", false);
			}
		}

		/// <summary>
		/// Only states 1 and 3 advance, to 2 and 4. A section at 0, 2 or 4 is left unchanged, so
		/// repeated hits have no further effect.
		/// </summary>
		public void CheckpointHit()
		{
			if (state == 1 || state == 3)
			{
				state++;
				if (checkpointMapSprite)
				{
					checkpointMapSprite.renderer.enabled = true;
					mapManager.SetSelectableIconActive("Section" + sectionID + "Checkpoint", true);
				}

				GameStats.stats.save.SetSection(Application.loadedLevelName + "_MAP_" + sectionID, state);
			}
		}

		/// <summary>
		/// Gives the sections-container position that puts this section's sprite under the cursor,
		/// by moving the container across the gap between it and the sprite. Example: container at
		/// (0,0), sprite at (3,1) and cursor at (0,0) give the target (-3,-1).
		/// </summary>
		public void SectionTarget(out float X, out float Y)
		{
			Vector3 sectionPosition = Vector3.zero;
			sectionPosition = mapManager.WorldPosition(mapSprite.transform);
			Vector3 differentialToMapCentre = mapManager.sectionsTransform.position - sectionPosition;
			Vector2 moveCamTarget = mapManager.cursorPosition + differentialToMapCentre;
			X = moveCamTarget.x;
			Y = moveCamTarget.y;
		}


	}


	/// <summary>
	/// A hoverable map icon: a name used for lookups, a type that picks the text shown, and bounds
	/// relative to the sections container. iconSection is a sections index, or -1 for icons not
	/// tied to a section.
	/// </summary>
	[System.Serializable]
	public class MapSelectableIcon
	{
		public int iconSection;
		public bool active;
		public IconType iconType = IconType.PrimaryQuest;
		public Bounds iconSelectionBounds = new Bounds();
		public string iconName = string.Empty;

		public enum IconType
		{
			PrimaryQuest = 1,
			SideQuest,
			Checkpoint,
			Gem,
			ChallengeRoom,
			IconicItem
		}


		/// <summary>
		/// The bounds are flat: the centre is the given relative position at z 0, and only the x
		/// and y of size are kept.
		/// </summary>
		public MapSelectableIcon(string name, int sectionID, IconType type, Vector2 relativePositionToSections, Vector2 size, bool makeActive)
		{
			iconName = name;
			iconSection = sectionID;
			iconType = type;
			iconSelectionBounds.center = new Vector3(relativePositionToSections.x, relativePositionToSections.y, 0);
			iconSelectionBounds.size = new Vector3(size.x, size.y, 0);
			active = makeActive;
		}

		public bool Active
		{
			get
			{
				return active;
			}
			set
			{
				active = value;
			}
		}
	}


	void Start()
	{
		// Finds the menu's parts by hierarchy path, so renaming a child in the scene makes a
		// lookup return null and the following GetComponent call throw. Groups are gathered per
		// screen, outlines zeroed and alphas cleared so the menu starts hidden. The map block must
		// come before InitIconicItemIcon, InitNotifications and InitializeSections, which store
		// positions relative to sectionsTransform. InitNotifications must run before
		// InitializeSections so that CalculateMapBounds includes the notification icons.
		mainCam = transform.FindChild("MainCam").GetComponent<Camera>();
		deathrunActive = GameStats.stats.deathrunActive;

		if (demoMap || deathrunActive)
		{
			return;
		}
		// Static objects, such as the title and button prompts, appear on every screen and are
		// faded only when the menu opens or closes.
		staticObjects = GetChildrenGameObjects(transform.FindChild("MainCam/Static Objects/Static Objects"));	//Add static objects for changing menu
		staticOutlineSprites = transform.FindChild("MainCam/Static Objects/Static Outline Sprites").GetComponentsInChildren<tk2dSlicedSprite>();
		for (int i = 0; i < staticOutlineSprites.Length; i++)
		{
			staticOutlineSprites[i].scale = Vector2.zero;
		}
		//Get Area Select Variables
		if (inLevelMap || mainHubMap)
		{
			areaSelectObjects = GetChildrenAndGrandchildrenGameObjects(transform.FindChild("MainCam/Area Select/Area Select Objects"));
			areaSelectOutline = transform.FindChild("MainCam/Area Select/Area Select Outline").GetComponent<tk2dSlicedSprite>();
			areaSelectOutline.scale = Vector2.zero;
			areaMapSprite = transform.FindChild("MainCam/Area Select/Area Select Objects/Map Icon").GetComponent<tk2dSprite>();
			// The map entry shows a lock on narrative levels, on the main hub map and wherever the
			// map is not accessible.
			if (!mapAccessible || narrativeLevel || mainHubMap)	//Set icon locked
			{
				areaMapSprite.transform.FindChild("Lock Icon").renderer.enabled = true;
			}
			areaInventorySprite = transform.FindChild("MainCam/Area Select/Area Select Objects/Inventory Icon").GetComponent<tk2dSprite>();
			areaInventoryLockSprite = areaInventorySprite.transform.FindChild("Lock Icon").GetComponent<tk2dSprite>();
			inventoryUnlocked = GameStats.stats.save.inventoryUnlocked;			//Set inventory to unlocked
			areaInventorySprite.transform.FindChild("Lock Icon").renderer.enabled = !inventoryUnlocked;
			areaMemorySprite = transform.FindChild("MainCam/Area Select/Area Select Objects/Memory Icon").GetComponent<tk2dSprite>();
			areaMemoryLockSprite = areaMemorySprite.transform.FindChild("Lock Icon").GetComponent<tk2dSprite>();
			memoryUnlocked = GameStats.stats.save.memoryUnlocked;
			areaMemorySprite.transform.FindChild("Lock Icon").renderer.enabled = !memoryUnlocked;
			areaHubSprite = transform.FindChild("MainCam/Area Select/Area Select Objects/Hub Icon").GetComponent<tk2dSprite>();
			if (!narrativeLevel && !mainHubMap)
			{
				// The hub entry unlocks once Gen1Core1Narrative is saved as completed. It stays
				// locked inside Gen4Core2 and on narrative and hub maps.
				hubUnlocked = GameStats.stats.save.CheckLevelState("Gen1Core1Narrative") == GameStats.Levels.levelState.completed && Application.loadedLevelName != "Gen4Core2";
			}
			else
			{
				hubUnlocked = false;
			}
			areaHubSprite.transform.FindChild("Lock Icon").renderer.enabled = !hubUnlocked;
			areaMuralRoomSprite = transform.FindChild("MainCam/Area Select/Area Select Objects/Mural Room Icon").GetComponent<tk2dSprite>();
			if (!narrativeLevel)
			{
				// The mural-room entry needs Gen4Core2 in any state other than locked, and stays
				// locked while inside that level itself.
				muralRoomUnlocked = GameStats.stats.save.CheckLevelState("Gen4Core2") != GameStats.Levels.levelState.locked && Application.loadedLevelName != "Gen4Core2";
			}
			else
			{
				muralRoomUnlocked = false;
			}
			areaMuralRoomSprite.transform.FindChild("Lock Icon").renderer.enabled = !muralRoomUnlocked;
			mapParticleSystem = transform.FindChild("MainCam/Area Select/Area Select Objects/Map Icon/Map Particle System").GetComponent<ParticleSystem>();
			inventoryParticleSystem = transform.FindChild("MainCam/Area Select/Area Select Objects/Inventory Icon/Inventory Particle System").GetComponent<ParticleSystem>();
			memoryParticleSystem = transform.FindChild("MainCam/Area Select/Area Select Objects/Memory Icon/Memory Particle System").GetComponent<ParticleSystem>();
		}

		if (inLevelMap || mainHubMap)
		{
			//Get Inventory Variables
			inventoryObjects = GetChildrenGameObjects(transform.FindChild("MainCam/Inventory/Inventory Objects"));
			inventoryOutlineSprites = transform.FindChild("MainCam/Inventory/Inventory Outline Sprites").GetComponentsInChildren<tk2dSlicedSprite>();
			for (int i = 0; i < inventoryOutlineSprites.Length; i++)
			{
				inventoryOutlineSprites[i].scale = Vector2.zero;
			}
		}
		if (mapAccessible)
		{
			//Get Map Variables
			mapObjects = GetChildrenGameObjects(transform.FindChild("MainCam/Map/Map Key"));
			mapPrimaryQuestTitle = transform.FindChild("MainCam/Map/Map Key/Primary Quest Title").GetComponent<tk2dTextMesh>();
			mapPrimaryQuestDescription = transform.FindChild("MainCam/Map/Map Key/Primary Quest Description").GetComponent<tk2dTextMesh>();
			mapSelectionIcon = transform.FindChild("MainCam/Map/Map Key/Map Selection Icon").GetComponent<tk2dSprite>();
			mapSelectionTitle = transform.FindChild("MainCam/Map/Map Key/Map Selection Title").GetComponent<tk2dTextMesh>();
			mapSelectionDescription = transform.FindChild("MainCam/Map/Map Key/Map Selection Description").GetComponent<tk2dTextMesh>();
			sectionsTransform = transform.FindChild("Sections");
			virtualSectionsPos = sectionsTransform.position;
			// Section sprites and their children join the map group so that they fade with the map
			// screen.
			mapObjects.AddRange(GetChildrenAndGrandchildrenGameObjects(sectionsTransform));
			cursor = transform.FindChild("MainCam/Map/Crosshair").GetComponent<tk2dSpriteAnimator>();
			cursor.Play("CrosshairUnselect");
			mapObjects.Add(cursor.gameObject);
			// z is forced to 0 so cursor tests against the flat icon bounds work in x and y alone.
			cursorPosition = new Vector3(cursor.transform.position.x, cursor.transform.position.y, 0);
			primaryQuestPointer = transform.FindChild("MainCam/Map/Primary Quest Pointer");
			mapObjects.AddRange(GetChildrenGameObjects(primaryQuestPointer));
			primaryQuestPointerIcon = primaryQuestPointer.FindChild("Primary Quest Icon Sprite");
			primaryQuestPointerIconSprite = primaryQuestPointerIcon.GetComponent<tk2dSprite>();
			primaryQuestPointerArrowSprite = primaryQuestPointer.FindChild("Primary Quest Pointer Sprite").GetComponent<tk2dSprite>();
			if (inLevelMap)
			{
				currentSectionPointer = transform.FindChild("MainCam/Map/Current Section Pointer");
				mapObjects.AddRange(GetChildrenGameObjects(currentSectionPointer));
				currentSectionPointerIcon = currentSectionPointer.FindChild("Current Section Icon Sprite");
				currentSectionPointerIconSprite = currentSectionPointerIcon.GetComponent<tk2dSprite>();
				currentSectionPointerArrowSprite = currentSectionPointer.FindChild("Current Section Pointer Sprite").GetComponent<tk2dSprite>();
			}
			mapOutlineSprites = transform.FindChild("MainCam/Map/Map Outline Sprites").GetComponentsInChildren<tk2dSlicedSprite>().ToList();
			for (int i = 0; i < mapOutlineSprites.Count; i++)
			{
				mapOutlineSprites[i].scale = Vector2.zero;
			}
		}
		if (inLevelMap || mainHubMap)
		{
			//Get Memory Variables
			memoryObjects = GetChildrenAndGrandchildrenGameObjects(transform.FindChild("MainCam/Memory/Memory Objects"));
			memoryOutlineSprites = transform.FindChild("MainCam/Memory/Memory Outline Sprites").GetComponentsInChildren<tk2dSlicedSprite>();
			for (int i = 0; i < memoryOutlineSprites.Length; i++)
			{
				memoryOutlineSprites[i].scale = Vector2.zero;
			}
			// These arrows are found by global object name, not under this object.
			plateNavigateArrow1 = GameObject.Find("Plate Navigate Arrow 1");
			plateNavigateArrow2 = GameObject.Find("Plate Navigate Arrow 2");
			plateNavigateArrow1.renderer.enabled = false;
			plateNavigateArrow2.renderer.enabled = false;
		}


		//Set Sprite Animations
		arrowText = transform.FindChild("MainCam/Static Objects/Static Objects/Arrow Text").GetComponent<tk2dTextMesh>();
		selectText = transform.FindChild("MainCam/Static Objects/Static Objects/Select Text").GetComponent<tk2dTextMesh>();
		selectButton = transform.FindChild("MainCam/Static Objects/Static Objects/Select Button").GetComponent<Renderer>();
		arrowButton = transform.FindChild("MainCam/Static Objects/Static Objects/Arrow Button").GetComponent<tk2dSpriteAnimator>();
		cancelButton = transform.FindChild("MainCam/Static Objects/Static Objects/Cancel Button").GetComponent<tk2dSpriteAnimator>();
		cancelText = transform.FindChild("MainCam/Static Objects/Static Objects/Cancel Text").GetComponent<tk2dTextMesh>();
		//Add Changing Screen Objects
		SetChangingScreenFadeSprites(mapObjects);
		SetChangingScreenFadeSprites(inventoryObjects);
		SetChangingScreenFadeSprites(memoryObjects);
		SetChangingScreenFadeSprites(staticObjects);
		SetChangingScreenFadeSprites(areaSelectObjects);
		// The static lists are kept apart from the per-screen lists so both transitions can run
		// during the same frames.
		SetStaticScreenFadeSprites(staticObjects);
		//Title Text
		titleText = transform.FindChild("MainCam/Static Objects/Static Objects/Title Text").GetComponent<tk2dTextMesh>();
		//Find Map Texts
		if (mapAccessible)
		{
			levelGemsText = transform.FindChild("MainCam/Map/Map Key/Level Gem Text").GetComponent<tk2dTextMesh>();
			levelCoinsText = transform.FindChild("MainCam/Map/Map Key/Level Coin Text").GetComponent<tk2dTextMesh>();
		}
		//Player Controller Stuff
		playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		if (inLevelMap || mainHubMap)
		{
			//Find Inv Texts
			selectedItemNameText = transform.FindChild("MainCam/Inventory/Inventory Objects/Selected Item Name Text").GetComponent<tk2dTextMesh>();
			selectedItemDescText = transform.FindChild("MainCam/Inventory/Inventory Objects/Selected Item Desc Text").GetComponent<tk2dTextMesh>();
			selectedItemSprite = transform.FindChild("MainCam/Inventory/Inventory Objects/Selected Item Sprite").GetComponent<tk2dSprite>();
			itemNotificationSprite = transform.FindChild("MainCam/Inventory/Inventory Objects/Selected Item Notification").GetComponent<tk2dSprite>();
			itemNotificationText = transform.FindChild("MainCam/Inventory/Inventory Objects/Selected Item Notification Text").GetComponent<tk2dTextMesh>();
			areaSelectIcon = transform.FindChild("MainCam/Area Select/Area Select Objects/Area Select Icon").GetComponent<tk2dSprite>();

			//Find & Fill Inventory Sprites
			for (int i = 0; i < 16; i++)
			{
				// Sixteen slot sprites named Inventory Item Sprite 0 to 15. InventoryAreaActive
				// wraps its index at this count.
				inventorySprites.Add(transform.FindChild("MainCam/Inventory/Inventory Objects/Inventory Item Sprite " + i).GetComponent<tk2dSprite>());
			}
			inventorySelectSprite = transform.FindChild("MainCam/Inventory/Inventory Objects/Inventory Item Select Sprite");
			memorySelectSprite = transform.FindChild("MainCam/Memory/Memory Objects/Memory Select Sprite");
			loreText = transform.FindChild("MainCam/Memory/Memory Objects/Lore Text").GetComponent<tk2dTextMesh>();
			loreText.maxChars = 350;
			plateNameText = transform.FindChild("MainCam/Memory/Memory Objects/Plate Name").GetComponent<tk2dTextMesh>();
			playerMechanics = playerController.GetComponent<PlayerMechanics>();
			// Level and hub maps show the loaded scene, replacing the serialized name. Other maps
			// keep the value set on the component.
			mapLevelName = Application.loadedLevelName;
			fastTravelCheckpointNames = GameStats.stats.save.GetFastTravelPoints();
			itemDescFile = (TextAsset)Resources.Load("ItemDescriptions");
			InitMemory();
		}
		playerInventory = playerController.GetComponent<PlayerInventory>();

		if (mapAccessible)
		{
			//Find Level Name Text
			tk2dTextMesh levelNameText = transform.FindChild("MainCam/Map/Map Key/Level Name Text").GetComponent<tk2dTextMesh>();
			levelNameText.text = GameStats.stats.GetLevelDisplayName(mapLevelName);
			//Set Level Gem Sprite
			Color gemColor = GameStats.stats.GetGemColorFromLevelName(mapLevelName);
			// The gem icon takes the level's colour but starts at alpha 0. The map screen's
			// fade-in raises its alpha.
			transform.FindChild("MainCam/Map/Map Key/Level Gem Icon").GetComponent<tk2dSprite>().color = new Color(gemColor.r, gemColor.g, gemColor.b, 0);
			//Create Selectable Icon For Iconic Item Icon
			InitIconicItemIcon();
			//Get & Update Notification Icons
			InitNotifications();
			//Init Sections
			InitializeSections();
		}

		//Set 1st Map State
		popupContent = "None";

		//Quest Text File
		questFile = (TextAsset)Resources.Load("Quests");

		// Replays the button prompt animations whenever the displayed input scheme changes.
		// OnDestroy removes this handler.
		GameInputManager.AttachToDisplayChange(DisplayedInputChanged);
		DisplayedInputChanged();
	}


    void Update()
    {
        // Transitions run first. While the per-screen transition is active, Update returns early,
        // so screen handlers and the map and cancel buttons are all ignored until it finishes.
        // When the menu is closed, only the map button check below does anything.
        if (gamePaused || demoMap || deathrunActive)
		{
			return;
		}
		if (mapState != MapStates.Disabled)
		{
			if (!enabledThisFrame)
			{
				//Run change screen transitions if applicable
				if (staticScreenState != ChangingScreenStates.None)
				{
					StaticScreen();
				}
				if (changingScreenState != ChangingScreenStates.None)
				{
					ChangingScreen();
					//Disable any Selection Inputs When Screen Adjusting
					return;
				}

				var horizontalInput = GameInputManager.LeftRightAxis;
				var verticalInput = GameInputManager.UpDownAxis;
				if (mapState == MapStates.AreaSelect && allowAreaSelection)
				{
					ChoseArea(horizontalInput);
				}
				else if (mapState == MapStates.Map)
				{
					MapAreaActive(new Vector2(horizontalInput, verticalInput));
					MoveMapCamTowardsTarget();
				}
				else if (mapState == MapStates.Inventory)
				{
					InventoryAreaActive(horizontalInput, verticalInput);
				}
				else if (mapState == MapStates.Memory)
				{
					MemoryAreaActive(new Vector2(horizontalInput, verticalInput));
				}
			}
			else
			{
				enabledThisFrame = false;
			}
		}

		// The map button works only on level or hub maps once gotMap is set. It opens the menu
		// when closed and starts closing it when open.
		if (GameInputManager.MapInput && (inLevelMap || mainHubMap) && gotMap)
		{
			if (mapState == MapStates.Disabled)
			{
				//Player Controller Stuff
				if (playerController.MapOn())
				{
					//Add Quest/Side Narrative Text File
					string highestNotification = UINotificationManager.HighestPriorityNotification();
					// Notifications arrive as type#content. Example: Item#X opens the inventory
					// with popupContent X, so SetupInventoryItems preselects that item. Quest
					// opens the map and Memory the memory screen; any other type opens no screen.
					if (highestNotification == "None")
					{
						popupContent = "None";
						OpenHomeScreen();
					}
					else
					{
						string[] splitNotification = highestNotification.Split('#');
						popupContent = splitNotification[1];
						if (splitNotification[0] == "Quest")
						{
							OpenAtScreen(MapStates.Map);
						}
						else if (splitNotification[0] == "Item")
						{
							OpenAtScreen(MapStates.Inventory);
							titleText.text = "Inventory";
						}
						else if (splitNotification[0] == "Memory")
						{
							OpenAtScreen(MapStates.Memory);
							titleText.text = "Memory Progress";
						}
					}
				}
			}
			else if (playerController.MapOff())
			{
				// MapOff is asked first, and the menu stays open if it returns false.
				ChangeScreen(MapStates.Disabled);
			}
		}
		else if (GameInputManager.CancelInput && mapState != MapStates.Disabled)
		{
			// Cancel first steps back to area select. That happens only while area selection is
			// allowed, so menus opened for fast travel or item requests go straight to closing
			// instead.
			if (mapState != MapStates.AreaSelect && allowAreaSelection)
			{
				ChangeScreen(MapStates.AreaSelect);
				PlayCancelSound();
			}
			else if ((inLevelMap || mainHubMap) && !selectingGems && (itemToLocate != string.Empty || playerController.MapOff()) || !inLevelMap)
			{
				// Reached when (level or hub map, not choosing gems, and either an item request is
				// pending or MapOff succeeds), or on a map that is not a level map; MapOff is
				// called only when no item request is pending. A letterbox partway through its
				// animation, strictly between 0 and 1, blocks the close this frame.
				if (CinematicLetterbox.lerpAmount < 1 && CinematicLetterbox.lerpAmount > 0)
				{
					return;
				}
				ChangeScreen(MapStates.Disabled);
				PlayCancelSound();
			}
		}
    }


	private void ChangeScreen(MapStates newState)
	{
		// Starts a transition. The switch to newState happens later in ChangeMapState, after the
		// current screen has faded and its outlines have closed. Closing also starts the static
		// fade and, if an item request is pending, clears it and reports it as failed.
		newMapState = newState;
		changingScreenState = ChangingScreenStates.FadingObjectsOut;
		if (newMapState == MapStates.Disabled)
		{
			//if selecting item
			if (itemToLocate != string.Empty)
			{
				itemToLocate = string.Empty;
				waitingSideNarrative.ItemLocated(false);
				waitingSideNarrative = null;
			}
			staticScreenState = ChangingScreenStates.FadingObjectsOut;
			PlayCloseSound();
		}
	}


	private void SetStaticScreenFadeSprites(List<GameObject> fadeObjects)
	{
		// Sorts the objects into tk2dSprite, TextMesh and tk2dTextMesh lists, checking in that
		// order so an object with several of these is listed once. Each listed component is set to
		// alpha 0 so the fade-in starts from transparent, and objects with none of the three are
		// skipped.
		staticScreenSprites.Clear();
		staticScreenTextMeshes.Clear();
		staticScreenTKTextMeshes.Clear();
		for (int i = 0; i < fadeObjects.Count; i++)
		{
			Color newColor = Color.white;
			if (fadeObjects[i].GetComponent<tk2dSprite>())
			{
				staticScreenSprites.Add(fadeObjects[i].GetComponent<tk2dSprite>());
				newColor = staticScreenSprites[staticScreenSprites.Count - 1].color;
				newColor.a = 0f;
				staticScreenSprites[staticScreenSprites.Count - 1].color = newColor;
			}
			else if (fadeObjects[i].GetComponent<TextMesh>())
			{
				staticScreenTextMeshes.Add(fadeObjects[i].GetComponent<TextMesh>());
				newColor = staticScreenTextMeshes[staticScreenTextMeshes.Count - 1].color;
				newColor.a = 0f;
				staticScreenTextMeshes[staticScreenTextMeshes.Count - 1].color = newColor;
			}
			else if (fadeObjects[i].GetComponent<tk2dTextMesh>())
			{
				staticScreenTKTextMeshes.Add(fadeObjects[i].GetComponent<tk2dTextMesh>());
				newColor = staticScreenTKTextMeshes[staticScreenTKTextMeshes.Count - 1].color;
				newColor.a = 0f;
				staticScreenTKTextMeshes[staticScreenTKTextMeshes.Count - 1].color = newColor;
			}
		}
	}


	private void SetChangingScreenFadeSprites(List<GameObject> fadeObjects)
	{
		// Same sorting and alpha reset as SetStaticScreenFadeSprites, but for the per-screen
		// lists. The lists are cleared first, so only the group from the most recent call gets
		// faded.
		changingScreenSprites.Clear();
		changingScreenTextMeshes.Clear();
		changingScreenTKTextMeshes.Clear();
		for (int i = 0; i < fadeObjects.Count; i++)
		{
			Color newColor = Color.white;
			if (fadeObjects[i].GetComponent<tk2dSprite>())
			{
				changingScreenSprites.Add(fadeObjects[i].GetComponent<tk2dSprite>());
				newColor = changingScreenSprites[changingScreenSprites.Count - 1].color;
				newColor.a = 0f;
				changingScreenSprites[changingScreenSprites.Count - 1].color = newColor;
			}
			else if (fadeObjects[i].GetComponent<TextMesh>())
			{
				changingScreenTextMeshes.Add(fadeObjects[i].GetComponent<TextMesh>());
				newColor = changingScreenTextMeshes[changingScreenTextMeshes.Count - 1].color;
				newColor.a = 0f;
				changingScreenTextMeshes[changingScreenTextMeshes.Count - 1].color = newColor;
			}
			else if (fadeObjects[i].GetComponent<tk2dTextMesh>())
			{
				changingScreenTKTextMeshes.Add(fadeObjects[i].GetComponent<tk2dTextMesh>());
				newColor = changingScreenTKTextMeshes[changingScreenTKTextMeshes.Count - 1].color;
				newColor.a = 0f;
				changingScreenTKTextMeshes[changingScreenTKTextMeshes.Count - 1].color = newColor;
			}
		}
	}


	private void StaticScreen()
	{
		// One frame of the open/close frame transition. Fades change alpha by 5 per second and
		// count as done at 0.02 or 0.98; at 60 fps alpha drops about 0.083 a frame and falls below
		// 0.02 on the 12th frame. Opening runs OpeningOutlines, calls ChangeMapState, then
		// FadingObjectsIn. Closing runs FadingObjectsOut then ClosingOutlines, ending in None.
		if (staticScreenState == ChangingScreenStates.FadingObjectsOut)
		{
			//Back at the end
			bool allFinished = true;
			Color newColor = Color.white;
			for (int i = 0; i < staticScreenSprites.Count; i++)
			{
				newColor = staticScreenSprites[i].color;
				newColor.a = Mathf.Clamp(newColor.a - (Time.deltaTime * 5), 0, 1);
				staticScreenSprites[i].color = newColor;
				// The finished check stops testing once one item is unfinished, but every item is
				// still faded this frame.
				if (allFinished)
				{
					if (staticScreenSprites[i].color.a > 0.02f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < staticScreenTextMeshes.Count; i++)
			{
				newColor = staticScreenTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a - (Time.deltaTime * 5), 0, 1);
				staticScreenTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (staticScreenTextMeshes[i].color.a > 0.02f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < staticScreenTKTextMeshes.Count; i++)
			{
				newColor = staticScreenTKTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a - (Time.deltaTime * 5), 0, 1);
				staticScreenTKTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (staticScreenTKTextMeshes[i].color.a > 0.02f)
					{
						allFinished = false;
					}
				}
			}
			if (allFinished)
			{
				staticScreenState = ChangingScreenStates.ClosingOutlines;
			}
		}
		else if (staticScreenState == ChangingScreenStates.FadingObjectsIn)
		{
			//Nothing at the start bring mesh colors back to prior color
			bool allFinished = true;
			Color newColor = Color.white;
			for (int i = 0; i < staticScreenSprites.Count; i++)
			{
				newColor = staticScreenSprites[i].color;
				newColor.a = Mathf.Clamp(newColor.a + (Time.deltaTime * 5), 0, 1);
				staticScreenSprites[i].color = newColor;
				if (allFinished)
				{
					if (staticScreenSprites[i].color.a < 0.98f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < staticScreenTextMeshes.Count; i++)
			{
				newColor = staticScreenTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a + (Time.deltaTime * 5), 0, 1);
				staticScreenTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (staticScreenTextMeshes[i].color.a < 0.98f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < staticScreenTKTextMeshes.Count; i++)
			{
				newColor = staticScreenTKTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a + (Time.deltaTime * 5), 0, 1);
				staticScreenTKTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (staticScreenTKTextMeshes[i].color.a < 0.98f)
					{
						allFinished = false;
					}
				}
			}
			if (allFinished)
			{
				staticScreenState = ChangingScreenStates.None;
			}
		}
		else if (staticScreenState == ChangingScreenStates.ClosingOutlines)
		{
			staticScreenOutlineLerp = Mathf.Clamp(staticScreenOutlineLerp - (Time.deltaTime * 5), 0, 1);
			for (int i = 0; i < staticOutlineSprites.Length; i++)
			{
				staticOutlineSprites[i].scale = Vector2.one * staticScreenOutlineLerp;
			}
			// Once the scale drops below 0.02, it is set to exactly zero so no sliver of outline
			// stays visible.
			if (staticScreenOutlineLerp < 0.02f)
			{

				staticScreenOutlineLerp = 0;
				for (int i = 0; i < staticOutlineSprites.Length; i++)
				{
					staticOutlineSprites[i].scale = Vector2.zero;
				}
				staticScreenState = ChangingScreenStates.None;
			}
		}
		else if (staticScreenState == ChangingScreenStates.OpeningOutlines)
		{
			staticScreenOutlineLerp = Mathf.Clamp(staticScreenOutlineLerp + (Time.deltaTime * 5), 0, 1);
			for (int i = 0; i < staticOutlineSprites.Length; i++)
			{
				staticOutlineSprites[i].scale = Vector2.one * staticScreenOutlineLerp;
			}
			if (staticScreenOutlineLerp > 0.98f)
			{
				staticScreenOutlineLerp = 1;
				for (int i = 0; i < staticOutlineSprites.Length; i++)
				{
					staticOutlineSprites[i].scale = Vector2.one;
				}
				// When opening, the target screen is set up here, as the frame finishes opening
				// and before its objects fade in.
				ChangeMapState();
				staticScreenState = ChangingScreenStates.FadingObjectsIn;
			}
		}
	}


	private void ChangingScreen()
	{
		// One frame of the per-screen transition, using the same rates and thresholds as
		// StaticScreen. It fades the current objects out, closes the outlines of the screen in
		// mapState, calls ChangeMapState, opens the new screen's outlines and fades them in. When
		// the new state is Disabled, Update stops calling this, so the OpeningOutlines left behind
		// waits for the next open to reset it.
		if (changingScreenState == ChangingScreenStates.FadingObjectsOut)
		{
			//Back at the end
			bool allFinished = true;
			Color newColor = Color.white;
			for (int i = 0; i < changingScreenSprites.Count; i++)
			{
				newColor = changingScreenSprites[i].color;
				newColor.a = Mathf.Clamp(newColor.a - (Time.deltaTime * 5), 0, 1);
				changingScreenSprites[i].color = newColor;
				if (allFinished)
				{
					if (changingScreenSprites[i].color.a > 0.02f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < changingScreenTextMeshes.Count; i++)
			{
				newColor = changingScreenTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a - (Time.deltaTime * 5), 0, 1);
				changingScreenTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (changingScreenTextMeshes[i].color.a > 0.02f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < changingScreenTKTextMeshes.Count; i++)
			{
				newColor = changingScreenTKTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a - (Time.deltaTime * 5), 0, 1);
				changingScreenTKTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (changingScreenTKTextMeshes[i].color.a > 0.02f)
					{
						allFinished = false;
					}
				}
			}
			if (allFinished)
			{
				changingScreenState = ChangingScreenStates.ClosingOutlines;
			}
		}
		else if (changingScreenState == ChangingScreenStates.FadingObjectsIn)
		{
			//Nothing at the start bring mesh colors back to prior color
			bool allFinished = true;
			Color newColor = Color.white;
			for (int i = 0; i < changingScreenSprites.Count; i++)
			{
				newColor = changingScreenSprites[i].color;
				newColor.a = Mathf.Clamp(newColor.a + (Time.deltaTime * 5), 0, 1);
				changingScreenSprites[i].color = newColor;
				if (allFinished)
				{
					if (changingScreenSprites[i].color.a < 0.98f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < changingScreenTextMeshes.Count; i++)
			{
				newColor = changingScreenTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a + (Time.deltaTime * 5), 0, 1);
				changingScreenTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (changingScreenTextMeshes[i].color.a < 0.98f)
					{
						allFinished = false;
					}
				}
			}
			for (int i = 0; i < changingScreenTKTextMeshes.Count; i++)
			{
				newColor = changingScreenTKTextMeshes[i].color;
				newColor.a = Mathf.Clamp(newColor.a + (Time.deltaTime * 5), 0, 1);
				changingScreenTKTextMeshes[i].color = newColor;
				if (allFinished)
				{
					if (changingScreenTKTextMeshes[i].color.a < 0.98f)
					{
						allFinished = false;
					}
				}
			}
			if (allFinished)
			{
				changingScreenState = ChangingScreenStates.None;
			}
		}
		else if (changingScreenState == ChangingScreenStates.ClosingOutlines)
		{
			changingScreenOutlineLerp = Mathf.Clamp(changingScreenOutlineLerp - (Time.deltaTime * 5), 0, 1);
			// mapState still names the old screen here, so it is the old screen's outlines that
			// close.
			switch (mapState)
			{
				case MapStates.AreaSelect:
					areaSelectOutline.scale = Vector2.one * changingScreenOutlineLerp;
					break;
				case MapStates.Map:
					for (int i = 0; i < mapOutlineSprites.Count; i++)
					{
						mapOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
					}
					break;
				case MapStates.Inventory:
					for (int i = 0; i < inventoryOutlineSprites.Length; i++)
					{
						inventoryOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
					}
					break;
				case MapStates.Memory:
					for (int i = 0; i < memoryOutlineSprites.Length; i++)
					{
						memoryOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
					}
					break;
			}
			if (changingScreenOutlineLerp < 0.02f)
			{
				changingScreenOutlineLerp = 0;
				switch (mapState)
				{
					case MapStates.AreaSelect:
						areaSelectOutline.scale = Vector2.zero;
						break;
					case MapStates.Map:
						for (int i = 0; i < mapOutlineSprites.Count; i++)
						{
							mapOutlineSprites[i].scale = Vector2.zero;
						}
						break;
					case MapStates.Inventory:
						for (int i = 0; i < inventoryOutlineSprites.Length; i++)
						{
							inventoryOutlineSprites[i].scale = Vector2.zero;
						}
						break;
					case MapStates.Memory:
						for (int i = 0; i < memoryOutlineSprites.Length; i++)
						{
							memoryOutlineSprites[i].scale = Vector2.zero;
						}
						break;
				}
				// After this call mapState names the new screen, so the opening branch scales that
				// screen's outlines.
				ChangeMapState();
				changingScreenState = ChangingScreenStates.OpeningOutlines;
			}
		}
		else if (changingScreenState == ChangingScreenStates.OpeningOutlines)
		{
			changingScreenOutlineLerp = Mathf.Clamp(changingScreenOutlineLerp + (Time.deltaTime * 5), 0, 1);
			switch (mapState)
			{
				case MapStates.AreaSelect:
					areaSelectOutline.scale = Vector2.one * changingScreenOutlineLerp;
					break;
				case MapStates.Map:
					for (int i = 0; i < mapOutlineSprites.Count; i++)
					{
						mapOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
					}
					break;
				case MapStates.Inventory:
					for (int i = 0; i < inventoryOutlineSprites.Length; i++)
					{
						inventoryOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
					}
					break;
				case MapStates.Memory:
					for (int i = 0; i < memoryOutlineSprites.Length; i++)
					{
						memoryOutlineSprites[i].scale = Vector2.one * changingScreenOutlineLerp;
					}
					break;
			}
			if (changingScreenOutlineLerp > 0.98f)
			{
				changingScreenOutlineLerp = 1;
				switch (mapState)
				{
					case MapStates.AreaSelect:
						areaSelectOutline.scale = Vector2.one;
						break;
					case MapStates.Map:
						for (int i = 0; i < mapOutlineSprites.Count; i++)
						{
							mapOutlineSprites[i].scale = Vector2.one;
						}
						break;
					case MapStates.Inventory:
						for (int i = 0; i < inventoryOutlineSprites.Length; i++)
						{
							inventoryOutlineSprites[i].scale = Vector2.one;
						}
						break;
					case MapStates.Memory:
						for (int i = 0; i < memoryOutlineSprites.Length; i++)
						{
							memoryOutlineSprites[i].scale = Vector2.one;
						}
						break;
				}
				changingScreenState = ChangingScreenStates.FadingObjectsIn;
			}
		}
	}



	private void ChangeMapState()
	{
		// Applies newMapState. Each screen refreshes its content and prompts, then points the fade
		// lists at its own objects, which leaves them transparent, before raising its entered
		// event. Disabled closes the menu.
		mapState = newMapState;
		switch (mapState)
		{
			case MapStates.AreaSelect:
				SetupAreaSelect();
				SetupAreaSelectText();
				SetChangingScreenFadeSprites(areaSelectObjects);
				break;
			case MapStates.Map:
				SetupMap();
				SetupMapText();
				SetChangingScreenFadeSprites(mapObjects);
				if (EnteredMapArea != null)
				{
					EnteredMapArea();
				}
				break;
			case MapStates.Inventory:
				SetupInventoryItems();
				SetupInventoryText();
				SetChangingScreenFadeSprites(inventoryObjects);
				if (EnteredInventoryArea != null)
				{
					EnteredInventoryArea();
				}
				break;
			case MapStates.Memory:
				SetupMemory();
				SetChangingScreenFadeSprites(memoryObjects);
				if (EnteredMemoryArea != null)
				{
					EnteredMemoryArea();
				}
				break;
			case MapStates.Disabled:
				CloseHomeScreen();
				break;
		}
	}


	private void SetupAreaSelect()
	{
		// The lock icons follow the unlock flags, which NewItem and NewGem may have set since
		// Start.
		areaInventoryLockSprite.renderer.enabled = !inventoryUnlocked;
		areaMemoryLockSprite.renderer.enabled = !memoryUnlocked;
	}


	private void SetupAreaSelectEffects(bool turnOn)
	{
		// Each area's particle system follows its unseen list. With unseen entries it plays or
		// stops as turnOn says; with none, a playing system is stopped and cleared whatever turnOn
		// is.
		if (unseenQuests.Count > 0)
		{
			if (turnOn)
			{
				mapParticleSystem.Play();
			}
			else
			{
				mapParticleSystem.Stop();
				mapParticleSystem.Clear();
			}
		}
		else
		{
			if (mapParticleSystem.isPlaying)
			{
				mapParticleSystem.Stop();
				mapParticleSystem.Clear();
			}
		}
		if (unseenItems.Count > 0)
		{
			if (turnOn)
			{
				inventoryParticleSystem.Play();
			}
			else
			{
				inventoryParticleSystem.Stop();
				inventoryParticleSystem.Clear();
			}
		}
		else
		{
			if (inventoryParticleSystem.isPlaying)
			{
				inventoryParticleSystem.Stop();
				inventoryParticleSystem.Clear();
			}
		}
		if (unseenLore.Count > 0)
		{
			if (turnOn)
			{
				memoryParticleSystem.Play();
			}
			else
			{
				memoryParticleSystem.Stop();
				memoryParticleSystem.Clear();
			}
		}
		else
		{
			if (memoryParticleSystem.isPlaying)
			{
				memoryParticleSystem.Stop();
				memoryParticleSystem.Clear();
			}
		}
	}


	private bool IsStringAQuestInThisLevel(string name)
	{
		// Matches by substring against this level's notification names, so any notification name
		// containing the given name counts.
		List<string> allLevelQuests = GameStats.stats.save.ListOfLevelNotifications(mapLevelName);
		for (int i = 0; i < allLevelQuests.Count; i++)
		{
			if (allLevelQuests[i].Contains(name))
			{
				return true;
			}
		}
		return false;
	}


	private bool IsStringACurrentItemName(string name)
	{
		// True only for an item in the picked-up state whose name matches exactly.
		List<GameStats.InventoryItem> inventory = playerInventory.inventory.ToList();
		for (int i = 0; i < inventory.Count; i++)
		{
			if (inventory[i].itemState == Item.ItemState.PickedUp && inventory[i].name == name)
			{
				return true;
			}
		}
		return false;
	}


	//Area Selection
	private void ChoseArea(float input)
	{
		// The title text doubles as the selection state. Right steps through Map, Inventory,
		// Memory Progress, Bedroom and Elysian Fields and wraps; left goes the other way, with
		// 0.25 s between steps. Select acts only on unlocked entries, and a locked entry still
		// starts the delay.
		if (Time.time > inputDelay && input != 0 && !CheckForPaused())
		{
			if (input > 0)
			{
				if (titleText.text == "Map")
				{
					PositionAreaSelectIcon("Inventory");
				}
				else if (titleText.text == "Inventory")
				{
					PositionAreaSelectIcon("Memory Progress");
				}
				else if (titleText.text == "Memory Progress")
				{
					PositionAreaSelectIcon("Bedroom");
				}
				else if (titleText.text == "Bedroom")
				{
					PositionAreaSelectIcon("Elysian Fields");
				}
				else if (titleText.text == "Elysian Fields")
				{
					PositionAreaSelectIcon("Map");
				}
			}
			else
			{
				if (titleText.text == "Map")
				{
					PositionAreaSelectIcon("Elysian Fields");
				}
				else if (titleText.text == "Inventory")
				{
					PositionAreaSelectIcon("Map");
				}
				else if (titleText.text == "Memory Progress")
				{
					PositionAreaSelectIcon("Inventory");
				}
				else if (titleText.text == "Bedroom")
				{
					PositionAreaSelectIcon("Memory Progress");
				}
				else if (titleText.text == "Elysian Fields")
				{
					PositionAreaSelectIcon("Bedroom");
				}
			}
			PlayMoveSound();
			inputDelay = Time.time + 0.25f;
		}
		if (GameInputManager.SelectInput && !CheckForPaused())
		{
			if (titleText.text == "Map" && mapAccessible)
			{
				ChangeScreen(MapStates.Map);
				PlaySelectSound();
			}
			else if (titleText.text == "Inventory" && inventoryUnlocked)
			{
				ChangeScreen(MapStates.Inventory);
				PlaySelectSound();
			}
			else if (titleText.text == "Memory Progress" && memoryUnlocked)
			{
				ChangeScreen(MapStates.Memory);
				PlaySelectSound();
			}
			else if (titleText.text == "Bedroom" && hubUnlocked)
			{
				// Bedroom: the player blips out after 0.5 s while the menu closes and the level
				// ends toward HUB.
				StartCoroutine(BlipOut());
				CloseHomeScreen();
				FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut);
				GameStats.stats.EndLevel(Application.loadedLevelName, "HUB", false, true, false, 3f);
				PlaySelectSound();
			}
			else if (titleText.text == "Elysian Fields" && muralRoomUnlocked)
			{
				CloseHomeScreen();
				FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut);
				// Before leaving for Gen4Core2, stores the player's position, the active
				// checkpoint if there is one, and the section index.
				GameStats.stats.lastPlayerPos = playerMechanics.transform.position;
				if (playerMechanics.ActiveCheckpoint)
				{
					GameStats.stats.lastCheckpoint = playerMechanics.ActiveCheckpoint.Name;
				}
				GameStats.stats.lastSectionIndex = SectionIndex;
				GameStats.stats.EndLevel(Application.loadedLevelName, "Gen4Core2", false, true, false, 3f); // Back to Elysian Fields
				PlaySelectSound();
			}
			inputDelay = Time.time + 0.25f;
		}
	}


	//Unseen Content
	private void InitUnseenContent()
	{
		// Each unseen save entry goes to the first list whose test it passes. Names containing
		// Chip become lore and picked-up item names become items, both only on level maps; names
		// found in this level's notifications become quests. Anything else is dropped.
		List<string> unseenOverall = GameStats.stats.save.UnseenContentList;
		if (unseenOverall.Count == 0)
		{
			return;
		}
		for (int i = 0; i < unseenOverall.Count; i++)
		{
			if (inLevelMap && unseenOverall[i].Contains("Chip"))
			{
				unseenLore.Add(unseenOverall[i]);
			}
			else if (inLevelMap && IsStringACurrentItemName(unseenOverall[i]))
			{
				unseenItems.Add(unseenOverall[i]);
			}
			else if (IsStringAQuestInThisLevel(unseenOverall[i]))
			{
				unseenQuests.Add(unseenOverall[i]);
			}
		}
	}


	private void AddUnseenQuest(string name)
	{
		// Each Add helper adds the name to its list and records it in the save through SetContent.
		unseenQuests.Add(name);
		GameStats.stats.save.SetContent(name, false);
	}


	private void RemoveUnseenQuest(string name)
	{
		// Removes only the first match, then drops the save entry. A name missing from the list
		// leaves the save untouched.
		for (int i = 0; i < unseenQuests.Count; i++)
		{
			if (unseenQuests[i] == name)
			{
				unseenQuests.RemoveAt(i);
				GameStats.stats.save.RemoveContentIfExists(name);
				break;
			}
		}
	}


	private void AddUnseenItem(string name)
	{
		unseenItems.Add(name);
		GameStats.stats.save.SetContent(name, false);
	}


	private void RemoveUnseenItem(string name)
	{
		for (int i = 0; i < unseenItems.Count; i++)
		{
			if (unseenItems[i] == name)
			{
				unseenItems.RemoveAt(i);
				GameStats.stats.save.RemoveContentIfExists(name);
				break;
			}
		}
	}


	private void AddUnseenLore(string name)
	{
		unseenLore.Add(name);
		GameStats.stats.save.SetContent(name, false);
	}


	private void RemoveUnseenLore(string name)
	{
		for (int i = 0; i < unseenLore.Count; i++)
		{
			if (unseenLore[i] == name)
			{
				unseenLore.RemoveAt(i);
				GameStats.stats.save.RemoveContentIfExists(name);
				break;
			}
		}
	}


	private void ToggleEffectsForUnseenMapContent(bool on)
	{
		// For each unseen quest, turning on parents a new effect instance to the matching
		// notification icon, 0.02 along z. Turning off stops the first particle system under that
		// icon and destroys it 3 s later.
		for (int i = 0; i < unseenQuests.Count; i++)
		{
			Transform questIcon = transform.FindChild("Sections/NotificationIcons/" + unseenQuests[i]);
			if (on)
			{
				GameObject tempEffect = (GameObject)Instantiate(unseenQuestEffect);
				tempEffect.transform.parent = questIcon;
				tempEffect.transform.localPosition = Vector3.forward * 0.02f;
			}
			else
			{
				ParticleSystem tempEffect = questIcon.GetComponentInChildren<ParticleSystem>();
				if (tempEffect)
				{
					tempEffect.Stop();
					Destroy(tempEffect.gameObject, 3);
				}
			}
		}
	}


	private void ToggleEffectsForUnseenItems(bool on)
	{
		for (int i = 0; i < unseenItems.Count; i++)
		{
			Transform inventoryItem = null;
			// The item save name loses its first nine characters and is upper-cased, then matched
			// as a substring of each slot's sprite name; the last matching slot wins. Example:
			// Gen0Core0_Empty gives _EMPTY, which is found in UI_ITEM_EMPTY.
			string tempItemName = unseenItems[i].Remove(0, 9).ToUpper();
			for (int n = 0; n < inventorySprites.Count; n++)
			{
				if (inventorySprites[n].CurrentSprite.name.Contains(tempItemName))
				{
					inventoryItem = inventorySprites[n].transform;
				}
			}
			if (on)
			{
				GameObject tempEffect = (GameObject)Instantiate(unseenItemEffect);
				tempEffect.transform.parent = inventoryItem;
				tempEffect.transform.localPosition = Vector3.forward * 0.02f;
			}
			else
			{
				ParticleSystem tempEffect = inventoryItem.GetComponentInChildren<ParticleSystem>();
				if (tempEffect)
				{
					tempEffect.Stop();
					Destroy(tempEffect.gameObject, 3);
				}
			}
		}
	}


	private void ToggleEffectsForUnseenLore(bool on)
	{
		for (int i = 0; i < unseenLore.Count; i++)
		{
			int tempPlateNum = 0;
			// Plate and slot are single digits read just after "Plate" and "Slot" in the name; a
			// name containing Plate3 and Slot5 gives 3 and 5. Only lore on the plate currently
			// shown is affected.
			int.TryParse(unseenLore[i][unseenLore[i].IndexOf("Plate") + 5].ToString(), out tempPlateNum);
			if (tempPlateNum != plateNumberSelected)
			{
				continue;
			}
			int tempGemNum = 0;
			int.TryParse(unseenLore[i][unseenLore[i].IndexOf("Slot") + 4].ToString(), out tempGemNum);
			ParticleSystem tempEffect = transform.FindChild("MainCam/Memory/Memory Objects/Plate/Gem " + tempGemNum + "/Map Unseen Lore Effect").GetComponent<ParticleSystem>();
			if (on)
			{
				tempEffect.Play();
				tempEffect.transform.localPosition = Vector3.forward * 0.02f;
			}
			else
			{
				tempEffect.Stop();
				tempEffect.Clear();
			}
		}
	}


	//Main Map Screen
	private void SetupMap()
	{
		// Totals are fixed per level: Gen4Core2 counts out of 1 gem and 512 coins, every other
		// level out of 8 and 256.
		levelGemsText.text = GameStats.stats.LevelChipCount(mapLevelName) + ((mapLevelName == "Gen4Core2") ? "/1" : "/8");
		levelCoinsText.text = GameStats.stats.LevelCoinCount(mapLevelName) + ((mapLevelName == "Gen4Core2") ? "/512" : "/256");
		// On level maps the current section uses its _SELECTED sprite at z -0.26 and the others
		// sit at -0.25; mapLevelName Gen1Core1 with ID 3 gives GEN1CORE1_MAP_3_SELECTED. Only for
		// the current section does the view jump instantly: to the popupContent notification icon
		// if one exists, otherwise to the section itself.
		for (int i = 0; i < sections.Count; i++)
		{
			if (i == currentSectionIndex)
			{
				if (inLevelMap)
				{
					sections[i].mapSprite.SetSprite(mapLevelName.ToUpper() + "_MAP_" + sections[i].sectionID + "_SELECTED");
					sections[i].mapSprite.transform.localPosition = new Vector3(sections[i].mapSprite.transform.localPosition.x, sections[i].mapSprite.transform.localPosition.y, -0.26f);
				}
				//Auto Move To Selected Icon
				if (popupContent != "None" && transform.FindChild("Sections/NotificationIcons/" + popupContent))
				{
					Vector3 sectionPosition = Vector3.zero;
					sectionPosition = WorldPosition(transform.FindChild("Sections/NotificationIcons/" + popupContent));
					Vector3 differentialToMapCentre = sectionsTransform.position - sectionPosition;
					Vector2 moveCamTarget = cursorPosition + differentialToMapCentre;
					sectionsTargetX = moveCamTarget.x;
					sectionsTargetY = moveCamTarget.y;
					BamfMapCamToTarget();
					// The lines after this reset the snap flags that IsCursorOverlappingActiveIcon
					// may have just set, so MoveAroundMap accepts input at once. When an icon is
					// hovered, overlappingIcon keeps the visible transform where the jump put it.
					IsCursorOverlappingActiveIcon();
					sectionsReachedIconTarget = true;
					overlappingIcon = (currentlySelectedIconIndex != -1);
					UpdateMapSelectionInformation();
					popupContent = "None";
				}
				else
				{
					// A popupContent with no matching icon is logged and dropped, and the view
					// falls back to the current section.
					if (popupContent != "None" && !transform.FindChild("Sections/NotificationIcons/" + popupContent))
					{
						//Error not found popup
						Debug.LogError("Failed to find notification icon: " + popupContent);
						popupContent = "None";
					}
					sections[i].SectionTarget(out sectionsTargetX, out sectionsTargetY);
					BamfMapCamToTarget();
					IsCursorOverlappingActiveIcon();
					sectionsReachedIconTarget = true;
					overlappingIcon = (currentlySelectedIconIndex != -1);
					UpdateMapSelectionInformation();
				}
			}
			else
			{
				sections[i].mapSprite.SetSprite(mapLevelName.ToUpper() + "_MAP_" + sections[i].sectionID);
				sections[i].mapSprite.transform.localPosition = new Vector3(sections[i].mapSprite.transform.localPosition.x, sections[i].mapSprite.transform.localPosition.y, -0.25f);
			}
		}
		//Set Iconic Item Icon
		if (iconicItemSprite)
		{
			// The iconic item shows only after the Store_ItemTracker solve is saved, and only
			// until the player holds a picked-up item named like the sprite.
			if (GameStats.stats.save.CheckSolve("Store_ItemTracker"))
			{
				bool searchAndCharge = false;
				inventoryItems.Clear();
				inventoryItems = playerInventory.inventory.ToList();
				for (int i = 0; i < inventoryItems.Count; i++)
				{
					if (inventoryItems[i].name == iconicItemSprite.name && inventoryItems[i].itemState == Item.ItemState.PickedUp)
					{
						searchAndCharge = true;
					}
				}
				iconicItemSprite.renderer.enabled = !searchAndCharge;
				SetSelectableIconActive(iconicItemSprite.name, !searchAndCharge);
			}
			else
			{
				iconicItemSprite.renderer.enabled = false;		//Its already turned off in the level but dont want you to know
				SetSelectableIconActive(iconicItemSprite.name, false);
			}
		}
		//Set Primary Quest Icon
		Renderer[] primaryQuestPointerRenderers = primaryQuestPointer.GetComponentsInChildren<Renderer>();
		// The quest pointer's renderers are on only while a primary-quest icon is active.
		for (int i = 0; i < primaryQuestPointerRenderers.Length; i++)
		{
			primaryQuestPointerRenderers[i].enabled = (currentPrimaryQuestIndex > -1);
		}
		PointToPrimaryQuest();
		PointToCurrentSection();
	}


	private void MapAreaActive(Vector2 input)
	{
		// Per-frame map screen: it scrolls, pulses both pointers and refreshes the coin count.
		// With fast travel on, Select on a hovered checkpoint icon starts travel.
		MoveAroundMap(input);
		FlashPrimaryQuestPointer();
		FlashCurrentSectionPointer();
		levelCoinsText.text = GameStats.stats.LevelCoinCount(mapLevelName) + ((mapLevelName == "Gen4Core2") ? "/512" : "/256");
		//Checkpoint Travel
		if (fastTravelEnabled && currentlySelectedIconIndex != -1 && GameInputManager.SelectInput && !CheckForPaused())
		{
			if (selectableMapIcons[currentlySelectedIconIndex].iconType == MapSelectableIcon.IconType.Checkpoint)
			{
				if (inLevelMap)
				{
					// The target section is the one whose checkpoint sprite name equals the icon
					// name. Picking the current section plays the error feedback instead of
					// travelling.
					string checkpointIconName = selectableMapIcons[currentlySelectedIconIndex].iconName;
					int findSectionID = -1;
					for (int i = 0; i < sections.Count; i++)
					{
						if (sections[i].checkpointMapSprite && sections[i].checkpointMapSprite.name == checkpointIconName)
						{
							findSectionID = i;
							break;
						}
					}
					if (findSectionID == -1)
					{
						Debug.LogError("Lamplight: Checkpoint Icon Name could not be claimed by a section");
						return;
					}
					if (sections[findSectionID].sectionID == sections[currentSectionIndex].sectionID)
					{
						Error(true);
					}
					else
					{
						SetSectionWithCheckpoint(sections[findSectionID].assignedCheckpoint);
						ChangeScreen(MapStates.Disabled);
						// Starts the player's travel coroutine by name after currentSectionIndex
						// has been moved to the target section.
						playerMechanics.StartCoroutine("FastTravel", sections[findSectionID].assignedCheckpoint);
						PlaySelectSound();
					}
				}
				else
				{
					//Transfer to HUB, Start Level Specified
					FadeboxScript.fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 1f);
					ChangeScreen(MapStates.Disabled);
					hubLevelSelect.TurnOffComputerCamera();

					// Hub map: the chosen section goes through GameStats as a 1-based ID, so index
					// i gives ID i + 1, and the level named by mapLevelName is loaded.
					GameStats.stats.returningToLevel = true;
					GameStats.stats.returnToSection = true;
					string checkpointIconName = selectableMapIcons[currentlySelectedIconIndex].iconName;
					for (int i = 0; i < sections.Count; i++)
					{
						if (sections[i].checkpointMapSprite && sections[i].checkpointMapSprite.name == checkpointIconName)
						{
							GameStats.stats.lastSectionID = i+1;
							break;
						}
					}
					GameStats.stats.EndLevel(Application.loadedLevelName, mapLevelName, false, true, false, 3.5f);
					PlaySelectSound();
				}
			}
		}
	}


	public void AddSelectableIcon(MapSelectableIcon newSelectableIcon)
	{
		selectableMapIcons.Add(newSelectableIcon);
	}


	public void SetSelectableIconActive(string name, bool active)
	{
		// Updates every icon with the given name, not just the first. Activating a primary-quest
		// icon makes it the pointer target, with the last match winning; deactivating one leaves
		// currentPrimaryQuestIndex unchanged.
		for (int i = 0; i < selectableMapIcons.Count; i++)
		{
			if (selectableMapIcons[i].iconName == name)
			{
				selectableMapIcons[i].Active = active;
				if (active && selectableMapIcons[i].iconType == MapSelectableIcon.IconType.PrimaryQuest)
				{
					currentPrimaryQuestIndex = i;
				}
			}
		}
	}


	private void CalculateMapBounds()
	{
		// Needs at least one section, because the box starts from sections[0]. Each sprite adds a
		// box of its bounds size centred on its WorldPosition, and notification icons are included
		// so they can be scrolled into view. Example: container at (0,0) with box centre (2,-1)
		// gives mapOffCentre (-2,1,0).
		Bounds tempBounds = new Bounds(WorldPosition(sections[0].mapSprite.transform), sections[0].mapSprite.GetBounds().size);
		for (int i = 1; i < sections.Count; i++)
		{
			Bounds newBounds = new Bounds(WorldPosition(sections[i].mapSprite.transform), sections[i].mapSprite.GetBounds().size);
			tempBounds.Encapsulate(newBounds);
		}
		for (int i = 0; i < notificationIcons.Count; i++)
		{
			Bounds newBounds = new Bounds(WorldPosition(notificationIcons[i].transform), notificationIcons[i].GetBounds().size);
			tempBounds.Encapsulate(newBounds);
		}
		mapBounds = tempBounds;
		mapOffCentre = new Vector3(sectionsTransform.position.x - mapBounds.center.x, sectionsTransform.position.y - mapBounds.center.y, 0);
	}


	private void MoveAroundMap(Vector2 input)
	{
		//Input Delay
		if (movementLock > 0)
		{
			// Input moves the sections container opposite to the stick, so the map slides under
			// the fixed cursor. Holding a direction raises speed by 4.5 per second from 2 up to
			// 20. After release, speed returns to 2 only once 0.25 s pass without input, so quick
			// taps keep their speed. Nothing scrolls while movementLock runs or while a snap is
			// still travelling.
			movementLock -= Time.deltaTime;
		}
		//Move Cursor
		if (!CheckForPaused() && input != Vector2.zero && movementLock <= 0f && sectionsReachedIconTarget)
		{
			dontResetTimer = 0.25f;
			cursorSpeed = Mathf.Clamp(cursorSpeed + (Time.deltaTime * 4.5f), 2f, 20f);
			Vector3 cursorMovement = new Vector3(-input.x * cursorSpeed * Time.deltaTime, -input.y * cursorSpeed * Time.deltaTime, 0);
			//Move Sections if possible
			if (input.x != 0)
			{
				// The target is clamped so the map bounds stay under the cursor: x ranges over
				// cursor.x + mapOffCentre.x ± extents.x. Example: cursor 0, offset -2 and extent 5
				// allow -7 to 3.
				sectionsTargetX = Mathf.Clamp(virtualSectionsPos.x + cursorMovement.x, cursorPosition.x + mapOffCentre.x - mapBounds.extents.x, cursorPosition.x + mapOffCentre.x + mapBounds.extents.x);
			}
			if (input.y != 0)
			{
				sectionsTargetY = Mathf.Clamp(virtualSectionsPos.y + cursorMovement.y, cursorPosition.y + mapOffCentre.y - mapBounds.extents.y, cursorPosition.y + mapOffCentre.y + mapBounds.extents.y);
			}
		}
		else
		{
			if (cursorSpeed != 2f)
			{
				dontResetTimer -= Time.deltaTime;
				if (dontResetTimer <= 0f)
				{
					cursorSpeed = 2f;
				}
			}
		}
	}


	/// <summary>
	/// Moves the Map Cam to desired location (towards section).
	/// </summary>
	private void MoveMapCamTowardsTarget()
	{
		// Speed scales with remaining distance: 10 units per second up close, rising linearly to
		// 40 at 10 or more units away. Example: 5 units gives 25 units/s, about 0.42 per frame at
		// 60 fps. Each step is capped at the remaining distance, so the move never overshoots.
		if (virtualSectionsPos != new Vector3(sectionsTargetX, sectionsTargetY, virtualSectionsPos.z))
		{
			float distanceDelta = Vector3.Distance(virtualSectionsPos, new Vector3(sectionsTargetX, sectionsTargetY, virtualSectionsPos.z));
			float speedLerp = Mathf.InverseLerp(0f, 10, distanceDelta);
			float movementSpeed = Mathf.Lerp(10f, 40f, speedLerp);
			virtualSectionsPos = Vector3.MoveTowards(virtualSectionsPos, new Vector3(sectionsTargetX, sectionsTargetY, virtualSectionsPos.z), Mathf.Min(movementSpeed * Time.deltaTime, distanceDelta));
			if (!overlappingIcon)
			{
				// C# % keeps the sign, so snapping rounds toward zero. Example: x 1.02 leaves
				// remainder 0.004375 and snaps to 1.015625, and x -1.02 snaps to -1.015625.
				remainder = new Vector3(virtualSectionsPos.x % PIXEL_PERFECT_UNIT, virtualSectionsPos.y % PIXEL_PERFECT_UNIT, 0);
				sectionsTransform.position = virtualSectionsPos - remainder;
				// Keeps the bounds centred on the moved transform so the next clamp in
				// MoveAroundMap uses the current position.
				mapBounds.center = new Vector3(sectionsTransform.position.x, sectionsTransform.position.y, 0) - mapOffCentre;
				if (!sectionsReachedIconTarget)
				{
					// Exact equality holds once MoveTowards lands on the target, which the
					// distance cap guarantees.
					if (virtualSectionsPos == new Vector3(sectionsTargetX, sectionsTargetY, virtualSectionsPos.z))
					{
						overlappingIcon = true;
						sectionsReachedIconTarget = true;
					}
				}
				PointToPrimaryQuest();
				PointToCurrentSection();
			}
			// Checked on every moving frame, so scrolling over an icon selects it and starts a
			// snap.
			IsCursorOverlappingActiveIcon();
		}
	}


	/// <summary>
	/// Immediately bamf's the map cam to where its going.
	/// </summary>
	private void BamfMapCamToTarget()
	{
		// Same snap as the animated move, done in one step and without touching
		// sectionsReachedIconTarget.
		virtualSectionsPos = new Vector3(sectionsTargetX, sectionsTargetY, virtualSectionsPos.z);
		remainder = new Vector3(virtualSectionsPos.x % PIXEL_PERFECT_UNIT, virtualSectionsPos.y % PIXEL_PERFECT_UNIT, 0);
		sectionsTransform.position = virtualSectionsPos - remainder;
		mapBounds.center = new Vector3(sectionsTransform.position.x, sectionsTransform.position.y, 0) - mapOffCentre;
	}


	private void IsCursorOverlappingActiveIcon()
	{
		// Icon bounds are relative to the sections container, so each is shifted by
		// virtualSectionsPos before the cursor test. The first active icon in list order that
		// contains the cursor wins. A newly chosen icon updates the info panel, switches the
		// crosshair animation and sets a snap target that centres it under the cursor, with input
		// locked for 0.25 s.
		for (int i = 0; i < selectableMapIcons.Count; i++)
		{
			if (selectableMapIcons[i].Active)
			{
				Bounds tempBounds = selectableMapIcons[i].iconSelectionBounds;
				tempBounds.center += new Vector3(virtualSectionsPos.x, virtualSectionsPos.y, 0);
				if (tempBounds.Contains(cursorPosition))
				{
					if (currentlySelectedIconIndex != i)
					{
						currentlySelectedIconIndex = i;
						UpdateMapSelectionInformation();
						cursor.Play("CrosshairSelect");
						//Auto Snap
						Vector3 sectionPosition = Vector3.zero;
						sectionPosition = selectableMapIcons[i].iconSelectionBounds.center;	//relative to sections, local pos
						// Example: cursor (0,0) and an icon centred at (1.5,-0.5) relative to the
						// container give the target (-1.5,0.5).
						Vector2 moveCamTarget = cursorPosition - sectionPosition;
						sectionsTargetX = moveCamTarget.x;
						sectionsTargetY = moveCamTarget.y;
						sectionsReachedIconTarget = false;
						overlappingIcon = false;
						movementLock = 0.25f;
					}
					return;
				}
			}
		}
		//Not overlapping any icons
		if (currentlySelectedIconIndex != -1)
		{
			// Moving off every icon jumps the view to its current target at once and clears the
			// selection.
			overlappingIcon = false;
			BamfMapCamToTarget();
			currentlySelectedIconIndex = -1;
			UpdateMapSelectionInformation();
			cursor.Play("CrosshairUnselect");
		}
	}


	private void IsQuestOnUnseenList()
	{
		// Only quest icons are checked, and a hovered icon must exist because the list is indexed
		// with currentlySelectedIconIndex. A hovered quest found in the unseen list is removed
		// from it and from the save, and its effect is stopped and destroyed after 3 s.
		if (selectableMapIcons[currentlySelectedIconIndex].iconType != MapSelectableIcon.IconType.PrimaryQuest && selectableMapIcons[currentlySelectedIconIndex].iconType != MapSelectableIcon.IconType.SideQuest)
		{
			return;
		}
		for (int i = 0; i < unseenQuests.Count; i++)
		{
			if (unseenQuests[i] == selectableMapIcons[currentlySelectedIconIndex].iconName)
			{
				RemoveUnseenQuest(selectableMapIcons[currentlySelectedIconIndex].iconName);
				Transform questIcon = transform.FindChild("Sections/NotificationIcons/" + selectableMapIcons[currentlySelectedIconIndex].iconName);
				ParticleSystem tempEffect = questIcon.GetComponentInChildren<ParticleSystem>();
				if (tempEffect)
				{
					tempEffect.Stop();
					Destroy(tempEffect.gameObject, 3);
				}
				break;
			}
		}
	}


	private void FlashPrimaryQuestPointer()
	{
		if (currentPrimaryQuestIndex == -1)
		{
			return;
		}
		// Alpha is |cos(2t)|, pulsing between 0 and 1 with a period of π/2, about 1.57 s.
		Color flashColor = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Cos(Time.time * 2)));
		primaryQuestPointerIconSprite.color = flashColor;
		primaryQuestPointerArrowSprite.color = flashColor;
	}


	private void PointToPrimaryQuest()
	{
		if (currentPrimaryQuestIndex == -1)
		{
			return;
		}
		// The vector runs from the quest icon's world position (container position plus relative
		// centre) to the cursor. The pointer shows only when its squared length exceeds 18, about
		// 4.24 units, and rotates to the vector's angle while the icon child stays upright.
		// Example: (3,3) gives exactly 18 and is hidden; (3,4) gives 25 and is shown at about 53
		// degrees.
		Vector3 pointerDiff = cursorPosition - (sectionsTransform.position + selectableMapIcons[currentPrimaryQuestIndex].iconSelectionBounds.center);
		if (pointerDiff.sqrMagnitude > 18f)
		{
			if (!primaryQuestPointerIcon.renderer.enabled)
			{
				Renderer[] activeArrowRenderers = primaryQuestPointer.GetComponentsInChildren<Renderer>();
				for (int i = 0; i < activeArrowRenderers.Length; i++)
				{
					activeArrowRenderers[i].enabled = true;
				}
			}
			//Get angle of rotation & apply to sprite
			primaryQuestPointer.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(pointerDiff.y, pointerDiff.x)*Mathf.Rad2Deg);
			primaryQuestPointerIcon.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (primaryQuestPointerIcon.renderer.enabled)
		{
			Renderer[] activeArrowRenderers = primaryQuestPointer.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < activeArrowRenderers.Length; i++)
			{
				activeArrowRenderers[i].enabled = false;
			}
		}
	}


	private void FlashCurrentSectionPointer()
	{
		if (!inLevelMap || !mapAccessible)
		{
			return;
		}
		Color flashColor = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Cos(Time.time * 2)));
		currentSectionPointerIconSprite.color = flashColor;
		currentSectionPointerArrowSprite.color = flashColor;
	}


	private void PointToCurrentSection()
	{
		if (!inLevelMap || !mapAccessible)
		{
			return;
		}
		// Same logic for the current section's sprite, with a squared threshold of 30, about 5.48
		// units. Skipped outside level maps and where the map is not accessible, since those
		// pointer objects were not looked up there.
		Vector3 sectionPointerDiff = cursorPosition - WorldPosition(sections[currentSectionIndex].mapSprite.transform);
		if (sectionPointerDiff.sqrMagnitude > 30f)
		{
			if (!currentSectionPointerIconSprite.renderer.enabled)
			{
				Renderer[] activeArrowRenderers = currentSectionPointer.GetComponentsInChildren<Renderer>();
				for (int i = 0; i < activeArrowRenderers.Length; i++)
				{
					activeArrowRenderers[i].enabled = true;
				}
			}
			//Get angle of rotation & apply to sprite
			currentSectionPointer.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(sectionPointerDiff.y, sectionPointerDiff.x) * Mathf.Rad2Deg);
			currentSectionPointerIcon.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (currentSectionPointerIconSprite.renderer.enabled)
		{
			Renderer[] activeArrowRenderers = currentSectionPointer.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < activeArrowRenderers.Length; i++)
			{
				activeArrowRenderers[i].enabled = false;
			}
		}
	}


	private void UpdateMapSelectionInformation()
	{
		// Fills the info panel by the hovered icon's type; with nothing hovered it shows
		// fast-travel help or a hover hint. Within this method the Select prompt is hidden when
		// nothing is hovered and shown only for a checkpoint in fast-travel mode; other types
		// leave it as it was.
		if(currentlySelectedIconIndex == -1)
		{
			//not icon selected
			mapSelectionIcon.SetSprite(fastTravelEnabled ? "CHECKPOINT_ICON2" : "EMPTY_ICON");
			mapSelectionIcon.color = Color.white;
			mapSelectionTitle.text = fastTravelEnabled ? "Fast-Travel" : "No Icon Targeted";
			mapSelectionDescription.text = fastTravelEnabled ? "Select a checkpoint to Fast-Travel to." : "Hover over an icon to view it.";
			selectButton.enabled = false;
			selectText.text = string.Empty;
		}
		else
		{
			switch (selectableMapIcons[currentlySelectedIconIndex].iconType)
			{
				case MapSelectableIcon.IconType.Checkpoint:
					mapSelectionIcon.SetSprite("CHECKPOINT_ICON2");
					mapSelectionIcon.color = Color.white;
					mapSelectionTitle.text = "Checkpoint";
					mapSelectionDescription.text = fastTravelEnabled ? "This checkpoint is available to Fast-Travel to!" : "You can only Fast-Travel from another checkpoint.";
					if (fastTravelEnabled)
					{
						selectText.text = "Fast-Travel";
						selectButton.enabled = true;
					}
					break;
				case MapSelectableIcon.IconType.SideQuest:
					mapSelectionIcon.SetSprite("UI_MAP_SIDEQUEST_ICON2");
					mapSelectionIcon.color = Color.white;
					string questTitle = string.Empty;
					string questDesc = string.Empty;
					GetQuestTitleAndDescription(selectableMapIcons[currentlySelectedIconIndex].iconName, out questTitle, out questDesc);
					mapSelectionTitle.text = questTitle;
					mapSelectionDescription.text = questDesc;
					break;
				case MapSelectableIcon.IconType.Gem:
					mapSelectionIcon.SetSprite("LARGEGEM_ICON");
					mapSelectionIcon.color = GameStats.stats.GetGemColorFromLevelName(mapLevelName);
					mapSelectionTitle.text = "Memory";
					mapSelectionDescription.text = "Collect this gem.";
					break;
				case MapSelectableIcon.IconType.PrimaryQuest:
					mapSelectionIcon.SetSprite("UI_MAP_PRIMARYQUEST_ICON2");
					mapSelectionIcon.color = Color.white;
					string primaryQuestTitle = string.Empty;
					string primaryQuestDesc = string.Empty;
					GetQuestTitleAndDescription(selectableMapIcons[currentlySelectedIconIndex].iconName, out primaryQuestTitle, out primaryQuestDesc);
					mapSelectionTitle.text = primaryQuestTitle;
					mapSelectionDescription.text = primaryQuestDesc;
					break;
				case MapSelectableIcon.IconType.ChallengeRoom:
					mapSelectionIcon.SetSprite("CHALLENGEROOM_ICON2");
					mapSelectionIcon.color = Color.white;
					string levelName = string.Empty;
					if (inLevelMap)
					{
						// iconSection indexes sections here. On level maps the challenge-room
						// level comes from the trigger's LoadNewLevel, otherwise from
						// chalRoomName. The description follows that level's saved state:
						// completed, unlocked, or anything else.
						levelName = sections[selectableMapIcons[currentlySelectedIconIndex].iconSection].chalRoom.GetComponent<LoadNewLevel>().nextLevelName;
					}
					else
					{
						levelName = sections[selectableMapIcons[currentlySelectedIconIndex].iconSection].chalRoomName;
					}
					mapSelectionTitle.text = GameStats.stats.GetLevelDisplayName(levelName);
					if (GameStats.stats.save.CheckLevelState(levelName) == GameStats.Levels.levelState.completed)
					{
						mapSelectionDescription.text = "This room has been conquered! Not to worry, there are plenty more hidden throughout the world!";
					}
					else if (GameStats.stats.save.CheckLevelState(levelName) == GameStats.Levels.levelState.unlocked)
					{
						mapSelectionDescription.text = "WARNING!!! This challenge room will expose you to high levels of frustration leading to countless deaths. Enter at your own risk.";
					}
					else
					{
						mapSelectionDescription.text = "The seal remains unbroken. Maybe its best you keep it that way... you dont want to see what's inside.";
					}
					break;
				case MapSelectableIcon.IconType.IconicItem:
					mapSelectionIcon.SetSprite("UI_MAP_ICONICITEM_ICON2");
					mapSelectionIcon.color = Color.white;
					mapSelectionTitle.text = "Unknown Item";
					mapSelectionDescription.text = "A mysterious item detected in the system.";
					break;
			}
		}
	}


	private void Error(bool map)
	{
		// Restarting the coroutine by name resets a running tint, so each error gets the full 0.25
		// s of red.
		PlayErrorSound();
		if (map)
		{
			StopCoroutine("MapCursorError");
			StartCoroutine("MapCursorError");
		}
		else
		{
			StopCoroutine("InventoryCursorError");
			StartCoroutine("InventoryCursorError");
		}
	}


	IEnumerator MapCursorError()
	{
		// The current alpha is kept so a tint during a fade does not make the cursor jump to
		// opaque.
		cursor.Sprite.color = new Color(1, 0, 0, cursor.Sprite.color.a);
		yield return new WaitForSeconds(0.25f);
		cursor.Sprite.color = new Color(1, 1, 1, cursor.Sprite.color.a);
	}


	IEnumerator InventoryCursorError()
	{
		tk2dSprite inventorySprite = inventorySelectSprite.GetComponent<tk2dSprite>();
		inventorySprite.color = new Color(1, 0, 0, inventorySprite.color.a);
		yield return new WaitForSeconds(0.25f);
		inventorySprite.color = new Color(1, 1, 1, inventorySprite.color.a);
	}


	//Memory
	private void InitMemory()
	{
		loreFile = (TextAsset)Resources.Load("Lore");
	}


	private void SetupMemory()
	{
		//Set 64 Gem Stuff
		tk2dTextMesh gemsCollectedText = transform.FindChild("MainCam/Memory/Memory Objects/Overall Gems Count Text").GetComponent<tk2dTextMesh>();
		// Overall progress counts against 64 gems.
		tk2dTextMesh gemsRemainText = transform.FindChild("MainCam/Memory/Memory Objects/Overall Gems Remaining Text").GetComponent<tk2dTextMesh>();
		int chipCount = GameStats.stats.OverallChipCount();
		gemsCollectedText.text = chipCount.ToString();
		int remainCount = 64 - chipCount;
		gemsRemainText.text = remainCount == 0 ? "There is no Memory left to collect!" : remainCount + " Memory Remaining";
		//Set Memory Upgrade Stuff
		tk2dTextMesh memoryUpgradeGemsRequired = transform.FindChild("MainCam/Memory/Memory Objects/Upgrade Gems Target Count").GetComponent<tk2dTextMesh>();
		tk2dTextMesh memoryUpgradeAvailableText = transform.FindChild("MainCam/Memory/Memory Objects/Upgrade Available Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh memoryUpgradeSupportText = transform.FindChild("MainCam/Memory/Memory Objects/Upgrade Gems Support Text").GetComponent<tk2dTextMesh>();
		// Below generation 4 the upgrade target is generation × 5. Example: generation 2 with 7
		// gems shows 3, "Upgrade Available In" and 10 required. From generation 4 on, the
		// remaining overall count is shown instead.
		int latestGen = GameStats.stats.LatestGenInt();
		if (latestGen < 4)
		{
			int upgradeGemsLeft = Mathf.Max(latestGen * 5 - chipCount, 0);
			memoryUpgradeGemsRequired.text = upgradeGemsLeft.ToString();
			memoryUpgradeAvailableText.text = (upgradeGemsLeft == 0) ? "Upgrade Available!" : "Upgrade Available In";
			memoryUpgradeSupportText.text = (upgradeGemsLeft == 0) ? "Seek out the Bridgekeeper to initiate your Upgrade!" : (GameStats.stats.LatestGenInt() * 5) + " Memory is required to Upgrade.";
		}
		else
		{
			memoryUpgradeGemsRequired.text = remainCount.ToString();
			memoryUpgradeAvailableText.text = "No More Upgrades Available";
			memoryUpgradeSupportText.text = "Collect the remaining memory around the system.";
		}
		//Set Plate Mesh
		loreText.text = string.Empty;
		
		// With no popupContent the screen opens on plate 1 in plate-scrolling mode. Otherwise it
		// opens on the plate and slot named in popupContent, already selecting gems, with the
		// Select prompt hidden.
		if (popupContent == "None")
		{
			plateNumberSelected = 1;
			gemNumberSelected = 8;
			selectingGems = false;
			arrowText.text = "Scroll Plates";
			selectText.text = "Select Plate";
			cancelText.text = "Back";
			arrowText.Commit();
			selectText.Commit();
			cancelText.Commit();
		}
		else
		{
			// Reads one character after "Plate" and one after "Slot". A character that is not a
			// digit parses as 0.
			int.TryParse(popupContent[popupContent.IndexOf("Plate") + 5].ToString(), out plateNumberSelected);
			int.TryParse(popupContent[popupContent.IndexOf("Slot") + 4].ToString(), out gemNumberSelected);
			popupContent = "None";

			selectingGems = true;
			arrowText.text = "Scroll Gems";
			selectText.text = string.Empty;
			selectButton.renderer.enabled = false;
			cancelText.text = "Cancel";
		}
		SetupNewPlate();
	}


	private void SetupNewPlate()
	{
		// Resets the eight lore lines and gem sprites. Then, for each saved Chip entry on this
		// plate whose value is true, it colours that slot and loads its lore: the first child of
		// the Lore Event whose id is "Plate" + plate + "Gem" + slot. The XML is parsed once per
		// collected gem, and in gem mode the selected slot is highlighted and its text shown.
		plateNameText.text = GameStats.stats.GetPlateDisplayName(plateNumberSelected);
		//Update Lore Text
		for (int i = 0; i < loreTextArray.Length; i++)
		{
			loreTextArray[i] = "Collect The Gem To View The Lore";
		}
		for (int i = 1; i < 9; i++)
		{
			tk2dSprite newSprite = transform.FindChild("MainCam/Memory/Memory Objects/Plate/Gem " + i).GetComponent<tk2dSprite>();
			newSprite.SetSprite("GEM_SMALL_UNSELECTED");
			newSprite.color = Color.white;
		}
		List<GameStats.BoolSave> collectedItems = GameStats.stats.save.collectables;
		for (int n = 0; n < collectedItems.Count; n++)
		{
			if (!collectedItems[n].boolName.Contains("Chip"))
			{
				continue;
			}
			int plateNum = 0;
			int.TryParse(collectedItems[n].boolName[collectedItems[n].boolName.IndexOf("Plate") + 5].ToString(), out plateNum);
			if (plateNum != plateNumberSelected)
			{
				continue;
			}
			if (!collectedItems[n].boolValue)
			{
				continue;
			}

			int slotNum = 0;
			int.TryParse(collectedItems[n].boolName[collectedItems[n].boolName.IndexOf("Slot") + 4].ToString(), out slotNum);
			tk2dSprite tempGemSprite = transform.FindChild("MainCam/Memory/Memory Objects/Plate/Gem " + slotNum).GetComponent<tk2dSprite>();
			if (selectingGems && gemNumberSelected == slotNum)
			{
				tempGemSprite.SetSprite("GEM_SMALL");
			}
			tempGemSprite.color = GameStats.stats.GetGemColorFromPlateNumber(plateNumberSelected);
			//Its Collected, Get Lore Text
			XDocument lore = XDocument.Parse(loreFile.text);
			var result = lore.Descendants()
				.Where(newElement => newElement.Name == "Event" && newElement.Attribute("id").Value == "Plate" + plateNum + "Gem" + slotNum)
				.FirstOrDefault();
			XElement[] resultElements = result.Elements().ToArray();
			// Slots are 1-based, so slot 1 fills index 0.
			loreTextArray[slotNum - 1] = resultElements[0].Value;
		}
		if (selectingGems)
		{
			UpdateLoreText();
		}
	}


	private void MemoryAreaActive(Vector2 input)
	{
		// Both arrows are turned on each frame and turned off again further down while gems are
		// being chosen. With no input both return to white; a plate step tints the arrow for its
		// direction.
		plateNavigateArrow1.renderer.enabled = true;
		plateNavigateArrow2.renderer.enabled = true;

		if (!CheckForPaused())
		{
			if (input == Vector2.zero)
			{
				plateNavigateArrow1.GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
				plateNavigateArrow2.GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
			}
			if (Time.time > inputDelay && input != Vector2.zero)
			{
				if (!selectingGems)
				{
					// Right or up goes to the next plate, left or down to the previous one,
					// wrapping within 1 to 8: plate 8 to the right gives 1, plate 1 to the left
					// gives 8. Right and up are checked first, so a right-down diagonal counts as
					// next.
					if (input.x > 0 || input.y > 0)
					{
						plateNumberSelected++;
						plateNavigateArrow2.GetComponent<tk2dSprite>().color = new Color32(59, 172, 209, 255);
						if (plateNumberSelected == 9)
						{
							plateNumberSelected = 1;
						}
					}
					else if (input.x < 0 || input.y < 0)
					{
						plateNumberSelected--;
						plateNavigateArrow1.GetComponent<tk2dSprite>().color = new Color32(59, 172, 209, 255);
						if (plateNumberSelected == 0)
						{
							plateNumberSelected = 8;
						}
					}
					SetupNewPlate();
				}
				else
				{
					//Manipulate Cursor
					CurrentlySelectedGemOutlineRenderer(false);
					//Horizontal
					if (input.x > 0)
					{
						// Gem moves follow a fixed neighbour table for the eight slots; a case
						// that leaves the number unchanged is an edge in that direction.
						// Horizontal is applied before vertical, so a diagonal chains two moves:
						// from slot 1, right-down goes to 2 and then to 3.
						switch (gemNumberSelected)
						{
							case 1:
								gemNumberSelected = 2;
								break;
							case 2:
								break;
							case 3:
								gemNumberSelected = 2;
								break;
							case 4:
								gemNumberSelected = 3;
								break;
							case 5:
								gemNumberSelected = 3;
								break;
							case 6:
								gemNumberSelected = 2;
								break;
							case 7:
								gemNumberSelected = 1;
								break;
							case 8:
								gemNumberSelected = 1;
								break;
							default:
								break;
						}
					}
					else if (input.x < 0)
					{
						switch (gemNumberSelected)
						{
							case 1:
								gemNumberSelected = 7;
								break;
							case 2:
								gemNumberSelected = 6;
								break;
							case 3:
								gemNumberSelected = 5;
								break;
							case 4:
								gemNumberSelected = 5;
								break;
							case 5:
								gemNumberSelected = 6;
								break;
							case 6:
								break;
							case 7:
								gemNumberSelected = 6;
								break;
							case 8:
								gemNumberSelected = 7;
								break;
							default:
								break;
						}
					}
					//Vertical
					if (input.y > 0)
					{
						switch (gemNumberSelected)
						{
							case 1:
								gemNumberSelected = 8;
								break;
							case 2:
								gemNumberSelected = 1;
								break;
							case 3:
								gemNumberSelected = 1;
								break;
							case 4:
								gemNumberSelected = 8;
								break;
							case 5:
								gemNumberSelected = 7;
								break;
							case 6:
								gemNumberSelected = 7;
								break;
							case 7:
								gemNumberSelected = 8;
								break;
							case 8:
								break;
							default:
								break;
						}
					}
					else if (input.y < 0)
					{
						switch (gemNumberSelected)
						{
							case 1:
								gemNumberSelected = 3;
								break;
							case 2:
								gemNumberSelected = 3;
								break;
							case 3:
								gemNumberSelected = 4;
								break;
							case 4:
								break;
							case 5:
								gemNumberSelected = 4;
								break;
							case 6:
								gemNumberSelected = 5;
								break;
							case 7:
								gemNumberSelected = 5;
								break;
							case 8:
								gemNumberSelected = 4;
								break;
							default:
								break;
						}
					}
					UpdateLoreText();
				}
				// Plates and gems both wait 0.2 s between steps.
				inputDelay = Time.time + 0.2f;
			}
			if (!selectingGems)
			{
				if (GameInputManager.SelectInput)
				{
					selectingGems = true;
					UpdateLoreText();
					arrowText.text = "Scroll Gems";
					selectText.text = string.Empty;
					selectButton.renderer.enabled = false;
					cancelText.text = "Cancel";
				}
			}
			else
			{
				plateNavigateArrow1.renderer.enabled = false;
				plateNavigateArrow2.renderer.enabled = false;
				// Cancel in gem mode returns to plate scrolling and resets the gem to slot 8.
				if (GameInputManager.CancelInputAndClear)
				{
					selectingGems = false;
					loreText.text = string.Empty;
					CurrentlySelectedGemOutlineRenderer(false);
					arrowText.text = "Scroll Plates";
					selectText.text = "Select Plate";
					selectButton.renderer.enabled = true;
					cancelText.text = "Back";
					gemNumberSelected = 8;
				}
			}
		}
	}


	private void UpdateLoreText()
	{
		// gemNumberSelected is 1-based, hence the minus 1.
		loreText.text = loreTextArray[gemNumberSelected - 1];
		CurrentlySelectedGemOutlineRenderer(true);
	}


	private void IsGemOnUnseenList()
	{
		// Matches entries containing both "Plate" + plate and "Slot" + gem. For the first match it
		// stops the slot's effect and removes that entry from the list and the save.
		for (int i = 0; i < unseenLore.Count; i++)
		{
			if (unseenLore[i].Contains("Plate" + plateNumberSelected) && unseenLore[i].Contains("Slot" + gemNumberSelected))
			{
				ParticleSystem tempEffect = transform.FindChild("MainCam/Memory/Memory Objects/Plate/Gem " + gemNumberSelected + "/Map Unseen Lore Effect").GetComponent<ParticleSystem>();
				tempEffect.Stop();
				tempEffect.Clear();
				RemoveUnseenLore(unseenLore[i]);
				break;
			}
		}
	}


	private void CurrentlySelectedGemOutlineRenderer(bool enable)
	{
		// Called with false before a gem move so the old slot loses its highlight, and with true
		// from UpdateLoreText for the new slot.
		tk2dSprite tempGemSprite = transform.FindChild("MainCam/Memory/Memory Objects/Plate/Gem " + gemNumberSelected).GetComponent<tk2dSprite>();
		if (enable)
		{
			tempGemSprite.SetSprite("GEM_SMALL");
		}
		else
		{
			tempGemSprite.SetSprite("GEM_SMALL_UNSELECTED");
		}
	}


	private void InitIconicItemIcon()
	{
		// Registered as inactive with section -1. SetupMap activates it once the item tracker is
		// owned.
		if (!iconicItemSprite)
		{
			return;
		}
		MapSelectableIcon newIcon = new MapSelectableIcon(iconicItemSprite.name, -1, MapManager.MapSelectableIcon.IconType.IconicItem, WorldPosition(iconicItemSprite.transform) - new Vector3(sectionsTransform.position.x, sectionsTransform.position.y, 0), iconicItemSprite.GetBounds().size, false);
		AddSelectableIcon(newIcon);
	}


	private void InitNotifications()
	{
		// Each tk2dSprite found under Sections/NotificationIcons becomes an icon. Its visibility
		// comes from the saved notification flag, and its type is PrimaryQuest if its current
		// sprite name contains PRIMARY, otherwise SideQuest. The last active primary-quest icon in
		// the list becomes the pointer target.
		notificationIcons = transform.FindChild("Sections/NotificationIcons").GetComponentsInChildren<tk2dSprite>().ToList();
		for (int i = 0; i < notificationIcons.Count; i++)
		{
			notificationIcons[i].renderer.enabled = GameStats.stats.save.CheckNotification(notificationIcons[i].name, false);
			MapSelectableIcon newIcon = new MapSelectableIcon(notificationIcons[i].name, -1, (notificationIcons[i].CurrentSprite.name.Contains("PRIMARY")) ? MapSelectableIcon.IconType.PrimaryQuest : MapSelectableIcon.IconType.SideQuest, WorldPosition(notificationIcons[i].transform) - new Vector3(sectionsTransform.position.x, sectionsTransform.position.y, 0), notificationIcons[i].GetBounds().size, notificationIcons[i].renderer.enabled);
			AddSelectableIcon(newIcon);
		}
		for (int i = 0; i < selectableMapIcons.Count; i++)
		{
			if (selectableMapIcons[i].active && selectableMapIcons[i].iconType == MapSelectableIcon.IconType.PrimaryQuest)
			{
				currentPrimaryQuestIndex = i;
			}
		}
	}


	public void SetNotificationsIcons(int[] notificationIds, bool iconEnabled)
	{
		for (int i = 0; i < notificationIds.Length; i++)
		{
			for (int n = 0; n < notificationIcons.Count; n++)
			{
				// The ID is read from the icon name after its first 16 characters. The active flag
				// is saved under the icon name, and a name of 16 characters or
				// fewer throws.
				if (notificationIcons[n].name.Substring(16) == notificationIds[i].ToString())
				{
					notificationIcons[n].renderer.enabled = iconEnabled;
					GameStats.stats.save.SetNotification(notificationIcons[n].name, iconEnabled);
					SetSelectableIconActive(notificationIcons[n].name, notificationIcons[n].renderer.enabled);
				}
			}
		}
		// Refreshes the global notification flag after each batch.
		GetActiveNotificationCount();
	}

	public void SetNotificationsIcons(string[] notificationIds, bool iconEnabled)
	{
		for (int i = 0; i < notificationIds.Length; i++)
		{
			// Short IDs get the level prefix, written back into the caller's array: "Quest2" on
			// Gen1Core1 becomes "Gen1Core1_Quest2". Names already starting with Gen are used as
			// they are.
			if (!notificationIds[i].StartsWith("Gen"))
			{
				notificationIds[i] = mapLevelName + "_" + notificationIds[i];
			}
			for (int n = 0; n < notificationIcons.Count; n++)
			{
				if (notificationIcons[n].name == notificationIds[i])
				{
					notificationIcons[n].renderer.enabled = iconEnabled;
					GameStats.stats.save.SetNotification(notificationIcons[n].name, iconEnabled);
					SetSelectableIconActive(notificationIcons[n].name, notificationIcons[n].renderer.enabled);
				}
			}
		}
		GetActiveNotificationCount();
	}


	private void GetActiveNotificationCount()
	{
		int count = 0;
		for (int i = 0; i < notificationIcons.Count; i++)
		{
			if (notificationIcons[i].renderer.enabled)
			{
				count++;
			}
		}
		// The UI flag stays on while any notification icon renderer is enabled.
		GameStats.stats.UI.NotificationActive = count > 0;
	}


	//Inventory
	private void SetupInventoryItems()
	{
		// Returns on maps that never looked up the inventory objects. Slots past the end of the
		// inventory get a Gen0Core0_Empty entry and the empty sprite, so the list holds at least
		// 16 entries afterwards. Sprite names are the item name minus its first nine characters,
		// upper-cased, so Gen0Core0_Empty gives UI_ITEM_EMPTY. A popupContent naming an item
		// preselects its slot, otherwise slot 0 is selected, and popupContent is cleared either
		// way.
		if (!inLevelMap && !mainHubMap)
		{
			return;
		}
		inventoryItems.Clear();
		inventoryItems = playerInventory.inventory.ToList();
		currentInventoryIndex = 0;
		for (int i = 0; i < inventorySprites.Count; i++)
		{
			if (inventoryItems.Count > i)
			{
				//Has Item
				string spriteName = "UI_ITEM" + inventoryItems[i].name.Remove(0, 9).ToUpper();
				inventorySprites[i].SetSprite(spriteName);
				if (popupContent == inventoryItems[i].name)
				{
					currentInventoryIndex = i;
					popupContent = "None";
				}
			}
			else
			{
				inventoryItems.Add(new GameStats.InventoryItem("Gen0Core0_Empty"));
				inventorySprites[i].SetSprite("UI_ITEM_EMPTY");
			}
		}
		if (popupContent != "None")
		{
			popupContent = "None";
		}
		inventorySprites[currentInventoryIndex].SetSprite(inventorySprites[currentInventoryIndex].CurrentSprite.name + "_SELECTED");
		inventorySelectSprite.position = inventorySprites[currentInventoryIndex].transform.position;
		UpdateSelectedItemDetails();
	}

	private void InventoryAreaActive(float hInput, float vInput)
	{
		// Slots form a grid four wide stored as a line of 16. Right and left step by 1, down and
		// up by 4, and the result wraps by 16: slot 3 to the right gives 4, the start of the next
		// row, and slot 1 up gives -3, wrapped to 13. A move ends handling for that frame, so
		// Select is not read on the same frame.
		if (CheckForPaused())
		{
			return;
		}
		if (Time.time > inputDelay)
		{
			if (hInput != 0 || vInput != 0)
			{
				// The old slot loses its _SELECTED suffix before the move, and the new slot gains
				// it afterwards.
				inventorySprites[currentInventoryIndex].SetSprite(inventorySprites[currentInventoryIndex].CurrentSprite.name.Replace("_SELECTED", string.Empty));
				if (hInput > 0)
				{
					currentInventoryIndex++;
				}
				else if (hInput < 0)
				{
					currentInventoryIndex--;
				}
				if (vInput < 0)
				{
					currentInventoryIndex += 4;
				}
				else if (vInput > 0)
				{
					currentInventoryIndex -= 4;
				}
				if (currentInventoryIndex < 0)
				{
					currentInventoryIndex += 16;
				}
				else if (currentInventoryIndex > 15)
				{
					currentInventoryIndex -= 16;
				}
				inventorySprites[currentInventoryIndex].SetSprite(inventorySprites[currentInventoryIndex].CurrentSprite.name + "_SELECTED");
				inventorySelectSprite.position = inventorySprites[currentInventoryIndex].transform.position;
				inputDelay = Time.time + 0.2f;
				UpdateInventoryText();
				PlayMoveSound();
				return;
			}
		}

		if (GameInputManager.SelectInput)
		{
			if (itemToLocate != string.Empty)
			{
				//Block selecting when cancel is still active (so you can keep cancelling)
				if (CinematicLetterbox.lerpAmount < 1)
				{
					return;
				}
				// The save name is cut to the part after the level prefix: the second piece, or
				// the second and third joined, with any later pieces dropped. Example:
				// Gen1Core1_Old_Key gives OldKey and Gen1Core1_Key gives Key.
				string itemName = inventoryItems[currentInventoryIndex].name;
				string[] splitFullName = itemName.Split('_');
				if (splitFullName.Length > 2)
				{
					itemName = splitFullName[1] + splitFullName[2];
				}
				else
				{
					itemName = splitFullName[1];
				}
				ItemSelected(itemName);
			}
			else
			{
				// Select with no pending request only plays the error feedback on the selector.
				Error(false);
			}
		}
	}


	private void IsItemOnUnseenList()
	{
		// Compares the selected slot's sprite name minus its seven-character UI_ITEM prefix with
		// the unseen name minus its first nine characters, upper-cased; UI_ITEM_EMPTY and
		// Gen0Core0_Empty both give _EMPTY.
		for (int i = 0; i < unseenItems.Count; i++)
		{
			string tempItemName = unseenItems[i].Remove(0, 9).ToUpper();
			if (inventorySprites[currentInventoryIndex].CurrentSprite.name.Remove(0, 7) == tempItemName)
			{
				Transform inventoryItem = inventorySprites[currentInventoryIndex].transform;
				ParticleSystem tempEffect = inventoryItem.GetComponentInChildren<ParticleSystem>();
				if (tempEffect)
				{
					tempEffect.Stop();
					Destroy(tempEffect.gameObject, 3);
				}
				RemoveUnseenItem(unseenItems[i]);
				break;
			}
		}
	}


	public void GetItemDisplayDetails(string itemSaveName, out string itemDisplayName, out string itemDisplayDesc)
	{
		// Parses ItemDescriptions on every call and takes the first Event whose id equals the save
		// name. Its first child element is the display name and its second the description.
		XDocument itemFile = XDocument.Parse(itemDescFile.text);
		var result = itemFile.Descendants()
			.Where(newElement => newElement.Name == "Event" && newElement.Attribute("id").Value == itemSaveName)
			.FirstOrDefault();
		XElement[] resultElements = result.Elements().ToArray();
		itemDisplayName = resultElements[0].Value;
		itemDisplayDesc = resultElements[1].Value;
	}


	public void GetItemDisplayName(string itemSaveName, out string itemDisplayName)
	{
		// Same lookup as GetItemDisplayDetails, returning the name only.
		XDocument itemFile = XDocument.Parse(itemDescFile.text);
		var result = itemFile.Descendants()
			.Where(newElement => newElement.Name == "Event" && newElement.Attribute("id").Value == itemSaveName)
			.FirstOrDefault();
		XElement[] resultElements = result.Elements().ToArray();
		itemDisplayName = resultElements[0].Value;
	}


	//Pause
	private bool CheckForPaused()
	{
		// Reports paused while the controller's UnpausedTicker is 1 or more.
		if (playerController.UnpausedTicker < 1)
		{
			return false;
		}
		return true;
	}


	public void TogglePause(bool paused)
	{
		// While paused, the menu camera is hidden if the menu is open; a closed menu's camera is
		// left off.
		gamePaused = paused;
		if (mapState != MapStates.Disabled)
		{
			mainCam.enabled = !gamePaused;
		}
	}


	private void SetupAreaSelectText()
	{
		arrowText.text = "Scroll Options";
		selectText.text = "Select";
		selectButton.enabled = true;
		cancelText.text = "Close";
		arrowText.Commit();
		selectText.Commit();
		cancelText.Commit();
	}


	private void SetupInventoryText()
	{
		arrowText.text = "Scroll Items";
		cancelText.text = "Back";
		// The Select prompt shows only while an item request is pending, because otherwise Select
		// just plays the error feedback.
		if (itemToLocate == string.Empty)
		{
			selectText.text = string.Empty;
			selectButton.enabled = false;
		}
		else
		{
			selectText.text = "Select";
			selectButton.enabled = true;
		}
		arrowText.Commit();
		selectText.Commit();
		cancelText.Commit();
		// The chained assignment hides the item sprite, the notification sprite and the
		// notification text together.
		if (inventoryItems.Count == 0)
		{
			selectedItemNameText.text = string.Empty;
			selectedItemDescText.text = "You Have No Items.            Explore The World A Bit More To See What You Can Find!";
			bool renderState = selectedItemSprite.renderer.enabled = itemNotificationSprite.renderer.enabled = itemNotificationText.renderer.enabled = false;
			selectedItemNameText.Commit();
			selectedItemDescText.Commit();
		}
	}


	private void UpdateInventoryText()
	{
		if (inventoryItems.Count > 0)
		{
			UpdateSelectedItemDetails();
			selectedItemNameText.Commit();
			selectedItemDescText.Commit();
		}
	}


	private void UpdateSelectedItemDetails()
	{
		// A real item takes its name and description from the item file, with * turned into line
		// breaks; an empty slot gets one of three random texts. The item sprite is then shown with
		// the slot's current sprite. The notification appears only for items whose name contains
		// the map's level name and not Iconic.
		if (inventoryItems[currentInventoryIndex].name != "Gen0Core0_Empty")
		{
			string itemName;
			string itemDesc;
			GetItemDisplayDetails(inventoryItems[currentInventoryIndex].name, out itemName, out itemDesc);
			selectedItemNameText.text = itemName;
			selectedItemDescText.text = itemDesc.Replace("*", "\n");
		}
		else
		{
			selectedItemNameText.text = "Empty Slot";
			// Integer Random.Range excludes its upper bound, so 0, 1 and 2 are the only results.
			int emptyRandom = UnityEngine.Random.Range(0,3);
			switch (emptyRandom)
			{
				case 0:
					selectedItemDescText.text = "An Empty Slot.                    Explore The World A Bit More To See What You Can Find!";
					break;
				case 1:
					selectedItemDescText.text = "Another Empty Slot.             Explore The World A Bit More To See What You Can Find!";
					break;
				case 2:
					selectedItemDescText.text = "Yet Another Empty Slot.         Explore The World A Bit More To See What You Can Find!";
					break;
			}
			bool renderState = selectedItemSprite.renderer.enabled = itemNotificationSprite.renderer.enabled = itemNotificationText.renderer.enabled = false;
		}
		selectedItemSprite.renderer.enabled = true;
		selectedItemSprite.SetSprite(inventorySprites[currentInventoryIndex].CurrentSprite.name);
		bool renderNotification = itemNotificationSprite.renderer.enabled = itemNotificationText.renderer.enabled = (inventoryItems[currentInventoryIndex].name.Contains(mapLevelName)) && !inventoryItems[currentInventoryIndex].name.Contains("Iconic");
	}


	private void SetupMapText()
	{
		// Sets the prompts and the current primary quest. A quest whose save name lacks this
		// level's name gets an extra Area line showing the display name of its first nine
		// characters; Gen1Core1_FindSeagull_1 gives the level Gen1Core1.
		arrowText.text = "Scroll Map";
		selectText.text = string.Empty;
		selectButton.enabled = false;
		cancelText.text = "Back";
		arrowText.Commit();
		selectText.Commit();
		cancelText.Commit();
		//Primary Quest
		string questTitle = string.Empty;
		string questDesc = string.Empty;
		GetQuestTitleAndDescription(GameStats.stats.save.currentPrimaryQuest, out questTitle, out questDesc);
		mapPrimaryQuestTitle.text = questTitle;
		mapPrimaryQuestDescription.text = questDesc;
		//Extra Info About Quest Cause Quest From Elsewhere
		if (!GameStats.stats.save.currentPrimaryQuest.Contains(mapLevelName))
		{
			string levelName = GameStats.stats.GetLevelDisplayName(GameStats.stats.save.currentPrimaryQuest.Remove(9));
			mapPrimaryQuestDescription.text += Environment.NewLine + Environment.NewLine + "Area: " + levelName;
		}
	}


	public void GetQuestTitleAndDescription(string questSaveName, out string questTitle, out string questDesc)
	{
		// Empty names and names missing from the Quests file get fixed text instead of a failed
		// lookup. A found Quest element supplies the title and description from its first two
		// child elements.
		if (questSaveName == string.Empty)
		{
			questTitle = "You have no primary quest";
			questDesc = "You have no primary quest";
			return;
		}
		XDocument itemFile = XDocument.Parse(questFile.text);
		var result = itemFile.Descendants()
			.Where(newElement => newElement.Name == "Quest" && newElement.Attribute("id").Value == questSaveName)
			.FirstOrDefault();
		if (result != null)
		{
			XElement[] resultElements = result.Elements().ToArray();
			questTitle = resultElements[0].Value;
			questDesc = resultElements[1].Value;
			return;
		}
		else
		{
			//Failed to find quest in list, lets give it a technical failure
			Debug.LogError("No quest was found with name " + questSaveName);
			questTitle = "This is a default title that you shouldn't ever see.";
			questDesc = "This is a default description that you shouldn't ever see.";
		}
	}


	public void GetQuestTitle(string questSaveName, out string questTitle)
	{
		// An empty name falls back to Gen1Core1_FindSeagull_1 before the lookup.
		if (questSaveName == string.Empty)
		{
			questSaveName = "Gen1Core1_FindSeagull_1";
		}
		XDocument itemFile = XDocument.Parse(questFile.text);
		var result = itemFile.Descendants()
			.Where(newElement => newElement.Name == "Quest" && newElement.Attribute("id").Value == questSaveName)
			.FirstOrDefault();
		XElement[] resultElements = result.Elements().ToArray();
		questTitle = resultElements[0].Value;
	}


	public void GetQuestTitleAndMain(string questSaveName, out string questTitle, out bool isMain)
	{
		// When present, the third child decides the quest kind: a lower-cased first letter of m or
		// t makes it main, anything else side. With two or fewer children the quest counts as
		// side.
		if (questSaveName == string.Empty)
		{
			questSaveName = "Gen1Core1_FindSeagull_1";
		}
		XDocument itemFile = XDocument.Parse(questFile.text);
		var result = itemFile.Descendants()
			.Where(newElement => newElement.Name == "Quest" && newElement.Attribute("id").Value == questSaveName)
			.FirstOrDefault();
		XElement[] resultElements = result.Elements().ToArray();
		questTitle = resultElements[0].Value;
		if (resultElements.Length > 2)
		{
			string tempCheck = resultElements[2].Value.ToLower();
			//Check for state, 'sidequest' or 'mainquest'
			isMain = (tempCheck[0] == 'm' || tempCheck[0] == 't');
		}
		else
		{
			isMain = false;
		}
	}


	private void OpenOutlines()
	{
		// Restarts both transitions from fully closed outlines, replacing the FadingObjectsOut
		// that ChangeScreen sets, since a closed menu has nothing on screen to fade out.
		staticScreenState = ChangingScreenStates.OpeningOutlines;
		staticScreenOutlineLerp = 0f;
		changingScreenState = ChangingScreenStates.OpeningOutlines;
		changingScreenOutlineLerp = 0f;
	}


	private void OpenHomeScreen(Checkpoint activatedCheckpoint)
	{
		// Fast-travel open: goes straight to the map with area selection off and fast travel on.
		// mapState is set before ChangeScreen so the outlines that open are the map's, and
		// SetupMap runs now so the view is positioned before the screen appears.
		mainCam.enabled = true;
		mapState = MapStates.Map;
		ChangeScreen(MapStates.Map);
		OpenOutlines();
		enabledThisFrame = true;
		gotMap = true;
		if (inLevelMap)
		{
			PositionAreaSelectIcon("Map");
		}
		fastTravelEnabled = true;
		allowAreaSelection = false;
		SetupMap();
		PlayOpenSound();
	}


	private void OpenHomeScreen()
	{
		// Plain open on the area-select strip with Map highlighted.
		mainCam.enabled = true;
		mapState = MapStates.AreaSelect;
		ChangeScreen(MapStates.AreaSelect);
		OpenOutlines();
		enabledThisFrame = true;
		gotMap = true;
		PositionAreaSelectIcon("Map");
		PlayOpenSound();
	}


	private void OpenAtScreen(MapStates state)
	{
		// Opens directly on the given screen and highlights the matching area entry, so Cancel
		// returns to area select with that entry chosen.
		mainCam.enabled = true;
		mapState = state;
		ChangeScreen(state);
		OpenOutlines();
		enabledThisFrame = true;
		gotMap = true;
		if (state == MapStates.Map)
		{
			PositionAreaSelectIcon("Map");
		}
		else if (state == MapStates.Memory)
		{
			PositionAreaSelectIcon("Memory Progress");
		}
		else if (state == MapStates.Inventory)
		{
			PositionAreaSelectIcon("Inventory");
		}
		PlayOpenSound();
	}


	private void CloseHomeScreen()
	{
		// Resets the flags that the special opens changed. Outside level and hub maps it also
		// notifies the HubLevelSelect that opened it.
		mainCam.enabled = false;
		mapState = MapStates.Disabled;
		allowAreaSelection = true;
		fastTravelEnabled = false;
		selectingGems = false;
		if (!inLevelMap && !mainHubMap)
		{
			hubLevelSelect.ClosedMap();
		}
	}


	private void PositionAreaSelectIcon(string areaSelected)
	{
		// Resets all five entries to unselected, then highlights the named one and moves the
		// marker to x -4, -2, 0, 2 or 4. The name also becomes the title text, which ChoseArea
		// reads as the current selection; an unknown name sets the title but highlights nothing.
		areaMapSprite.SetSprite("MAP_ICON");
		areaInventorySprite.SetSprite("INVENTORY_ICON");
		areaMemorySprite.SetSprite("MEMORY_ICON");
		areaHubSprite.SetSprite("HUB_ICON");
		areaMuralRoomSprite.SetSprite("MURALROOM_ICON");
		titleText.text = areaSelected;
		if (areaSelected == "Map")
		{
			areaMapSprite.SetSprite("MAP_ICON_SELECTED");
			areaSelectIcon.transform.localPosition = new Vector3(-4f, 0, 2f);
		}
		else if (areaSelected == "Inventory")
		{
			areaInventorySprite.SetSprite("INVENTORY_ICON_SELECTED");
			areaSelectIcon.transform.localPosition = new Vector3(-2f, 0, 2f);
		}
		else if (areaSelected == "Memory Progress")
		{
			areaMemorySprite.SetSprite("MEMORY_ICON_SELECTED");
			areaSelectIcon.transform.localPosition = new Vector3(0, 0, 2f);
		}
		else if (areaSelected == "Bedroom")
		{
			areaHubSprite.SetSprite("HUB_ICON_SELECTED");
			areaSelectIcon.transform.localPosition = new Vector3(2f, 0, 2f);
		}
		else if (areaSelected == "Elysian Fields")
		{
			areaMuralRoomSprite.SetSprite("MURALROOM_ICON_SELECTED");
			areaSelectIcon.transform.localPosition = new Vector3(4f, 0, 2f);
		}
	}


	IEnumerator BlipOut()
	{
		// Waits half a second before the player blips out, while the menu closes and the fade
		// starts.
		yield return new WaitForSeconds(0.5f);
		playerMechanics.BlipOut();
	}


	/// <summary>
	/// Initializes the sections based on the stat save file.
	/// </summary>
	private void InitializeSections()
	{
		// Each Init registers its section's icons, so running this again would register them a
		// second time. The bounds are computed after every section has been placed.
		for (int i = 0; i < sections.Count; i++)
		{
			sections[i].Init(mapLevelName, this);
		}
		CalculateMapBounds();
	}


	/// <summary>
	/// Called when player enters a section, updates the current section that the player has currently entered.
	/// </summary>
	/// <param name="num">Section number.</param>
	public void EnteredSection(int num)
	{
		// Looks the section up by sectionID, not by index. An unknown ID changes nothing.
		for (int i = 0; i < sections.Count; i++)
		{
			if (sections[i].sectionID == num)
			{
				sections[i].EnteredThisSection();
				currentSectionIndex = i;
				return;
			}
		}
	}


	/// <summary>
	/// New item was picked up. Displays on the menu screen.
	/// </summary>
	/// <param name="fullItemName">Item name.</param>
	public void NewItem(string fullItemName)
	{
		// Unlocks the inventory entry on the first pickup, both in memory and in the save.
		if (!inventoryUnlocked)
		{
			transform.FindChild("MainCam/Area Select/Area Select Objects/Inventory Icon").GetComponent<tk2dSprite>().SetSprite("INVENTORY_ICON");
			inventoryUnlocked = true;
			GameStats.stats.save.inventoryUnlocked = true;
		}
	}


	/// <summary>
	/// New gem was grabbed.
	/// </summary>
	/// <param name="fullGemName">Gem name.</param>
	public void NewGem(string fullGemName)
	{
		// Unlocks the memory entry on the first gem, both in memory and in the save.
		if (!memoryUnlocked)
		{
			transform.FindChild("MainCam/Area Select/Area Select Objects/Memory Icon").GetComponent<tk2dSprite>().SetSprite("MEMORY_ICON");
			memoryUnlocked = true;
			GameStats.stats.save.memoryUnlocked = true;
		}
	}




	//Fast Travel Functions
	public void OpenHUBFastTravel(HubLevelSelect hub)
	{
		// Hub fast travel: remembers the HubLevelSelect for the close and travel callbacks, and
		// starts on section 0.
		hubLevelSelect = hub;
		currentSectionIndex = 0;
		OpenHomeScreen(null);
	}


	public void OpenFastTravel(Checkpoint checkpoint)
	{
		// Opens only if the player controller accepts MapOn.
		if (playerController.MapOn())
		{
			OpenHomeScreen(checkpoint);
		}
	}


	public void UnlockMap()
	{
		gotMap = true;
	}


	public void ForceMapClose()
	{
		// Acts only while the menu camera is on, and then only if MapOff succeeds.
		if (mainCam.enabled)
		{
			if (playerController.MapOff())
			{
				ChangeScreen(MapStates.Disabled);
			}
		}
	}


	public void ForceMapCloseOverride()
	{
		// Same as ForceMapClose without asking MapOff.
		if (mainCam.enabled)
		{
			ChangeScreen(MapStates.Disabled);
		}
	}


	private void ItemSelected(string itemName)
	{
		// Case-insensitive match. On success the request is cleared before the narrative is
		// notified, so the close that follows does not also report a failure.
		if (itemName.ToLower() == itemToLocate.ToLower())
		{
			itemToLocate = string.Empty;
			waitingSideNarrative.ItemLocated(true);
			if (mainCam.enabled)
			{
				ChangeScreen(MapStates.Disabled);
			}
		}
		else
		{
			Error(false);
		}
	}


	/// <summary>
	/// Freezes the player and forces the phone menu to open, and wait for an item to be selected, runs SideNarrative's ItemLocated (true/false);
	/// </summary>
	/// <param name="itemName">Item name.</param>
	public void RequireItemSelect(string itemName, SideNarrative sideNarrative)
	{
		// Opens straight on the inventory with area selection off, so Cancel closes the menu and
		// ChangeScreen reports the failure. The inventory is set up now and again when the opening
		// transition reaches ChangeMapState, and the transition fields are reset the same way
		// OpenOutlines does.
		itemToLocate = itemName;
		waitingSideNarrative = sideNarrative;
		allowAreaSelection = false;
		mainCam.enabled = true;
		mapState = MapStates.Inventory;
		SetupInventoryItems();
		SetupInventoryText();
		ChangeScreen(MapStates.Inventory);
		staticScreenState = ChangingScreenStates.OpeningOutlines;
		staticScreenOutlineLerp = 0f;
		changingScreenState = ChangingScreenStates.OpeningOutlines;
		changingScreenOutlineLerp = 0f;
		enabledThisFrame = true;
		PositionAreaSelectIcon("Inventory");
		PlayOpenSound();
	}


	public Vector3 WorldPosition(Transform obj)
	{
		// Adds up localPosition from the object up to the root, ignoring every parent's rotation
		// and scale, so it matches Transform.position only while those stay at identity. Example:
		// local (1,2,0) under a parent at (3,0,0) under a root at (0,0,5) gives (4,2,5). An object
		// without a parent returns its position directly.
		if(!obj.parent)
		{
			return obj.position;
		}
		Vector3 vecToReturn = obj.localPosition;
		Transform parentTransform = obj.parent;
		while(parentTransform)
		{
			vecToReturn += parentTransform.localPosition;
			parentTransform = parentTransform.parent;
		}
		return vecToReturn;
	}


	//External Level Updates
	public void HitCheckpoint(string chkpointName)
	{
		// Narrative levels ignore checkpoints, and names already listed return early. A new name
		// is added to the list and the save, then the current section advances its state, so
		// EnteredSection must already have pointed currentSectionIndex at the checkpoint's
		// section.
		if (narrativeLevel)
		{
			return;
		}
		for (int i = 0; i < fastTravelCheckpointNames.Count; i++)
		{
			if (chkpointName == fastTravelCheckpointNames[i])
			{
				return;
			}
		}
		fastTravelCheckpointNames.Add(chkpointName);
		GameStats.stats.save.SetFastTravelPoint(chkpointName);
		sections[currentSectionIndex].CheckpointHit();
	}


	public void SetSectionWithCheckpoint(Checkpoint chkpoint)
	{
		// Picks the first section whose assigned checkpoint is this one. No match leaves the index
		// unchanged.
		for (int i = 0; i < sections.Count; i++)
		{
			if (sections[i].assignedCheckpoint == chkpoint)
			{
				currentSectionIndex = i;
				return;
			}
		}
	}


	public void CollectedChip(Chip chip)
	{
		// Passes the collection to the first section that owns this chip. No match changes
		// nothing.
		for (int i = 0; i < sections.Count; i++)
		{
			if (sections[i].chip == chip)
			{
				sections[i].CollectedChip();
				return;
			}
		}
	}


	public void SetPlayerToSection(int ID)
	{
		// Every section with this ID and an assigned checkpoint starts a spawn; the loop does not
		// stop at the first match.
		for (int i = 0; i < sections.Count; i++)
		{
			if (sections[i].sectionID == ID && sections[i].assignedCheckpoint)
			{
				StartCoroutine(SpawnPlayerAtCheckpoint(sections[i].assignedCheckpoint.transform.position, i));
			}
		}
	}


	IEnumerator SpawnPlayerAtCheckpoint(Vector3 spawn, int newSection)
	{
		// Waits 0.04 s, moves the player to the checkpoint and sets the section index, then runs
		// the player's spawn routine as a coroutine owned by this component.
		yield return new WaitForSeconds(0.04f);
		playerController.transform.position = spawn;
		currentSectionIndex = newSection;
		StartCoroutine(playerMechanics.SpawnIntoCheckpoint());
	}


	//Audio
	private void PlaySelectSound()
	{
		// Each Play helper plays one named clip through LevelAudioManager.
		LevelAudioManager.Play("Level_Map Select");
	}


	private void PlayOpenSound()
	{
		LevelAudioManager.Play("Level_Map Open");
	}


	private void PlayCloseSound()
	{
		LevelAudioManager.Play("Level_Map Close");
	}


	private void PlayMoveSound()
	{
		LevelAudioManager.Play("Level_Map Move");
	}


	private void PlayCancelSound()
	{
		LevelAudioManager.Play("Level_Map Cancel");
	}


	private void PlayErrorSound()
	{
		LevelAudioManager.Play("UI Error FX");
	}


	//Misc Functions
	//For Controller Prompt Changes
	private string SetTextColor(bool selected, string text)
	{
		// Wraps the text in a rich-text colour tag: the hex colour when selected, white otherwise.
		if (selected)
		{
			return "<color=#ce0a2c>" + text + "</color>";
		}
		return "<color=white>" + text + "</color>";
	}


	/// <summary>
	/// Gets the children game objects with no children themselves.
	/// </summary>
	/// <returns>The children game objects.</returns>
	/// <param name="parent">Parent.</param>
	private List<GameObject> GetChildrenGameObjects(Transform parent)
	{
		// Collects direct children only, whether or not they have children of their own.
		List<GameObject> tempObjects = new List<GameObject>();
		foreach (Transform child in parent.transform)
		{
			tempObjects.Add(child.gameObject);
		}
		return tempObjects;
	}


	private List<GameObject> GetChildrenAndGrandchildrenGameObjects(Transform parent)
	{
		// Goes two levels deep: each child followed by its own children. Deeper descendants are
		// left out, so they are not faded with their screen.
		List<GameObject> tempObjects = new List<GameObject>();
		foreach (Transform child in parent.transform)
		{
			tempObjects.Add(child.gameObject);
			foreach (Transform grandChild in child)
			{
				tempObjects.Add(grandChild.gameObject);
			}
		}
		return tempObjects;
	}


	private void DisplayedInputChanged()
	{
		// Plays the prompt animation named for the current input scheme on each of the three
		// buttons.
		selectButton.GetComponent<tk2dSpriteAnimator>().Play(GameInputManager.GetButtonName("Select", false));
		arrowButton.Play(GameInputManager.GetButtonName("AllDirections", false));
		cancelButton.Play(GameInputManager.GetButtonName("Cancel", false));
	}


	void OnDestroy()
	{
		GameInputManager.RemoveFromDisplayChange(DisplayedInputChanged);
	}


	//Properties
	public int GetCurrentSection
	{
		get
		{
			// Scene ID of the current section, or 0 when the map is not accessible.
			if (mapAccessible)
			{
				return sections[currentSectionIndex].sectionID;
			}
			return 0;
		}
	}


	public int SectionIndex
	{
		get
		{
			return currentSectionIndex;
		}
		set
		{
			currentSectionIndex = value;
		}
	}


	public bool MapScreenEnabled
	{
		get
		{
			return mapState != MapStates.Disabled;
		}
	}


	public bool GotMap
	{
		get
		{
			return gotMap;
		}
		set
		{
			gotMap = value;
		}
	}


	/// <summary>
	/// Used for HUB
	/// </summary>
	public MapStates MapState
	{
		get
		{
			return mapState;
		}
	}


	public void ForceMapOpen()
	{
		// Each Force Open method asks MapOn first and then opens directly on its screen. The
		// matching Force Close methods all go through ForceMapClose.
		if (playerController.MapOn())
		{
			OpenAtScreen(MapStates.Map);
		}
	}


	public void ForceInventoryOpen()
	{
		if (playerController.MapOn())
		{
			OpenAtScreen(MapStates.Inventory);
		}
	}


	public void ForceInventoryClose()
	{
		ForceMapClose();
	}


	public void ForceMemoryOpen()
	{
		if (playerController.MapOn())
		{
			OpenAtScreen(MapStates.Memory);
		}
	}


	public void ForceMemoryClose()
	{
		ForceMapClose();
	}


	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
	}
}
