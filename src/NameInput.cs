/*
 * A name-entry station. When a grounded player presses interact inside the trigger, the player is
 * locked, pausing is disabled and the wheel UI fades in over one second. Once it is visible,
 * FlowerInput reads the stick each frame as one of eight 45-degree segments, and four face buttons
 * append that segment's down, right, up or left string to the name. The name text ends with a
 * cursor character that blinks between '_' and ' ' every half second. The pause input saves the
 * name to a text file, fades the UI out and starts a cinematic.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NameInput : MonoBehaviour {

    bool inTrigger;
    tk2dSpriteAnimator button;

    PlayerController player;

    [Serializable]
    public class InputWheelSegment
    {
        public string downInput;
        public string rightInput;
        public string upInput;
        public string leftInput;

        [Range(1,8)]
        public int positionOnWheel = 1;

        public List<tk2dSprite> segmentSprites = new List<tk2dSprite>();
        public List<tk2dTextMesh> segmentTextMeshes = new List<tk2dTextMesh>();

    }
    public List<InputWheelSegment> wheelSegments = new List<InputWheelSegment>();

    public List<tk2dSprite> overallSprites = new List<tk2dSprite>();
    public List<tk2dTextMesh> overallText = new List<tk2dTextMesh>();

    bool fadingSprites = false;
    bool fadingOutSprites = false;

    /// <summary>
    /// Shared by the fade-in and the fade-out and clamped to 0..1.
    /// </summary>
    float alpha = 0f;

    bool inputActive = false;

    public CinematicManager cinematic;

    public Transform flowerInput;

    tk2dTextMesh playerName;

    /// <summary>
    /// -1 means no segment is highlighted.
    /// </summary>
    int currentSegmentIndex = 0;
	// Use this for initialization
	void Start ()
	{
        button = GetComponentInChildren<tk2dSpriteAnimator>();

        button.Sprite.color = Color.clear;

        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();

        SetupFlower();

        playerName = flowerInput.FindChild("Name").GetComponent<tk2dTextMesh>();
        // The single space is the cursor slot. Every edit below treats the last character as the
        // cursor.
        playerName.text = " ";
    }
	
	// Update is called once per frame
	void Update ()
	{
        if (inTrigger)
        {
            // Moves the prompt every frame to UI space two units above the station.
            button.transform.position = GameStats.stats.ui.WorldToUICameraLocal(transform, new Vector2(0f, 0.5f), Vector3.up * 2f)[0];

            if (!player.PlayerLocked)
            {
                if (GameInputManager.InteractInput)
                {
                    if (player.Grounded)
                    {
                        player.PlayerLocked = true;

                        player.ChangeAnimation("useKeyboard");

                        button.Sprite.color = Color.clear;

                        fadingSprites = true;

                        GameObject.FindGameObjectWithTag("Pause").GetComponent<Pause>().active = false;
                    }
                }
            }

            if (fadingSprites)
            {
                // Fades in over one second. The clamp makes alpha land exactly on 1, which ends
                // the fade and turns input on. Segment sprites are not faded here; they stay clear
                // until SetSegment lights one.
                alpha = Mathf.Clamp(alpha += Time.deltaTime, 0f, 1f);

                Color col = new Color(1f, 1f, 1f, alpha);

                for (int j = 0; j < wheelSegments.Count; j++)
                {
                    for (int i = 0; i < wheelSegments[j].segmentTextMeshes.Count; i++)
                    {
                        wheelSegments[j].segmentTextMeshes[i].color = col;
                    }
                }
                
                for (int i = 0; i < overallSprites.Count; i++)
                {
                    overallSprites[i].color = col;
                }
                for (int i = 0; i < overallText.Count; i++)
                {
                    overallText[i].color = col;
                }

                if (alpha == 1f)
                {
                    fadingSprites = false;

                    inputActive = true;
                }
            }

            if (inputActive)
            {
                FlowerInput();
            }
            if (fadingOutSprites)
            {
                alpha = Mathf.Clamp(alpha -= Time.deltaTime, 0f, 1f);

                Color col = new Color(1f, 1f, 1f, alpha);

                for (int j = 0; j < wheelSegments.Count; j++)
                {
                    for (int i = 0; i < wheelSegments[j].segmentTextMeshes.Count; i++)
                    {
                        // Only elements that are visible are faded, so unlit segment sprites stay
                        // clear instead of showing at partial alpha.
                        if (wheelSegments[j].segmentTextMeshes[i].color.a > 0f)
                        {
                            wheelSegments[j].segmentTextMeshes[i].color = col;
                        }
                    }
                    for (int i = 0; i < wheelSegments[j].segmentSprites.Count; i++)
                    {
                        if (wheelSegments[j].segmentSprites[i].color.a > 0f)
                        {
                            wheelSegments[j].segmentSprites[i].color = col;
                        }
                    }
                }

                for (int i = 0; i < overallSprites.Count; i++)
                {
                    overallSprites[i].color = col;
                }
                for (int i = 0; i < overallText.Count; i++)
                {
                    overallText[i].color = col;
                }
            }
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            inTrigger = true;

            button.Sprite.color = Color.white;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            inTrigger = false;
            button.Sprite.color = Color.clear;
        }
    }

    void SetupFlower()
    {
        for (int i = 0; i < overallSprites.Count; i++)
        {
            overallSprites[i].color = Color.clear;
        }
        for (int i = 0; i < overallText.Count; i++)
        {
            overallText[i].color = Color.clear;
        }


        for (int i = 0; i < wheelSegments.Count; i++)
        {
            // Needs a flowerInput child named "Segment N". AddRange appends, so sprites set in the
            // inspector stay and the found ones are added.
            GameObject segment = flowerInput.FindChild("Segment " + wheelSegments[i].positionOnWheel).gameObject;

            wheelSegments[i].segmentSprites.AddRange(segment.GetComponentsInChildren<tk2dSprite>());

            for (int j = 0; j < wheelSegments[i].segmentSprites.Count; j++)
            {
                wheelSegments[i].segmentSprites[j].color = Color.clear;
            }

            wheelSegments[i].segmentTextMeshes.AddRange(segment.GetComponentsInChildren<tk2dTextMesh>());

            for (int j = 0; j < wheelSegments[i].segmentTextMeshes.Count; j++)
            {
                wheelSegments[i].segmentTextMeshes[j].color = Color.clear;

                // The label is chosen by its parent object's name. The first of Down, Right, Up
                // and Left that the name contains decides it.
                if (wheelSegments[i].segmentTextMeshes[j].transform.parent.name.Contains("Down"))
                {
                    wheelSegments[i].segmentTextMeshes[j].text = wheelSegments[i].downInput;
                }
                else if (wheelSegments[i].segmentTextMeshes[j].transform.parent.name.Contains("Right"))
                {
                    wheelSegments[i].segmentTextMeshes[j].text = wheelSegments[i].rightInput;
                }
                else if (wheelSegments[i].segmentTextMeshes[j].transform.parent.name.Contains("Up"))
                {
                    wheelSegments[i].segmentTextMeshes[j].text = wheelSegments[i].upInput;
                }
                else if (wheelSegments[i].segmentTextMeshes[j].transform.parent.name.Contains("Left"))
                {
                    wheelSegments[i].segmentTextMeshes[j].text = wheelSegments[i].leftInput;
                }
            }
        }
    }

    void SetSegment(int seg)
    {
        // Calling again with the same segment does nothing, so colours only change when the
        // segment changes.
        if (currentSegmentIndex != seg)
        {
            if (seg == -1)
            {
                for (int j = 0; j < wheelSegments.Count; j++)
                {
                    for (int i = 0; i < wheelSegments[j].segmentSprites.Count; i++)
                    {
                        wheelSegments[j].segmentSprites[i].color = Color.clear;
                    }

                    currentSegmentIndex = seg;
                }
                return;
            }

            // Only the previous segment needs clearing, because at most one segment is lit at a
            // time.
            if (currentSegmentIndex != -1)
            {
                for (int i = 0; i < wheelSegments[currentSegmentIndex].segmentSprites.Count; i++)
                {
                    wheelSegments[currentSegmentIndex].segmentSprites[i].color = Color.clear;
                }    
            }

            currentSegmentIndex = seg;

            for (int i = 0; i < wheelSegments[currentSegmentIndex].segmentSprites.Count; i++)
            {
                wheelSegments[currentSegmentIndex].segmentSprites[i].color = Color.white;
            }
        }
    }
    void FlowerInput()
    {
        // During the first half of each second the trailing space becomes '_'; during the second
        // half Replace turns it back into a space.
        if (Time.time % 1f < 0.5f)
        {
            if (!playerName.text.Contains("_"))
            {
                playerName.text = playerName.text.Remove(playerName.text.ToCharArray().Length - 1);

                playerName.text += "_";
            }
        }
        else
        {
            if (playerName.text.Contains("_"))
            {
                playerName.text = playerName.text.Replace("_", " ");
            }
        }
        if (GameInputManager.MapInput)
        {
            // Works as a backspace: "AB_" keeps the cursor '_', drops "B_" and becomes "A_". The
            // length check keeps the cursor from being removed.
            if (playerName.text.ToCharArray().Length > 1)
            {
                char character = playerName.text[playerName.text.ToCharArray().Length - 1];

                playerName.text = playerName.text.Remove(playerName.text.ToCharArray().Length - 2);
                playerName.text += character;
            }
        }
        if (GameInputManager.RecordInput)
        {
            // Inserts a space before the cursor: "AB_" becomes "AB _".
            if (playerName.text.Length > 1)
            {
                char character = playerName.text[playerName.text.ToCharArray().Length - 1];

                playerName.text = playerName.text.Remove(playerName.text.ToCharArray().Length - 1);

                playerName.text += " " + character;
            }
        }
        if (GameInputManager.PauseInput)
        {
            InputComplete();
        }

        Vector2 joystickDir = new Vector2(GameInputManager.LeftRightAxis, -GameInputManager.UpDownAxis);

        // A stick deflection below about 0.63 (0.4 squared magnitude) clears the highlight and
        // skips the button checks.
        if (joystickDir.sqrMagnitude < 0.4f)
        {
            SetSegment(-1);
            return;
        }

        // 57.29578 converts radians to degrees. Segment 0 is centred on -90 degrees, which is
        // UpDownAxis positive with no horizontal input. Indices rise by 45 degrees
        // counterclockwise; for example LeftRightAxis 1 gives 0 degrees, which is segment 2.
        float degrees = Mathf.Atan2(joystickDir.y, joystickDir.x) * 57.29578f;

        if (degrees >= -112.5f && degrees < -67.5f)
        {
            SetSegment(0);
        }
        else if (degrees >= -67.5f && degrees < -22.5f)
        {
            SetSegment(1);
        }
        else if (degrees >= -22.5f && degrees < 22.5f)
        {
            SetSegment(2);
        }
        else if (degrees >= 22.5f && degrees < 67.5f)
        {
            SetSegment(3);
        }
        else if (degrees >= 67.5f && degrees < 112.5f)
        {
            SetSegment(4);
        }
        else if (degrees >= 112.5f && degrees < 157.5f)
        {
            SetSegment(5);
        }
        else if (degrees >= 157.5f || degrees < -157.5f)
        {
            SetSegment(6);
        }
        else if (degrees >= -157.5f && degrees < -112.5f)
        {
            SetSegment(7);
        }

        if (GameInputManager.JumpInput)
        {
            // The eight ranges cover every angle, so currentSegmentIndex is 0-7 by the time it is
            // used here.
            AddCharacterToName(wheelSegments[currentSegmentIndex].downInput);
        }
        else if (GameInputManager.CancelInput)
        {
            AddCharacterToName(wheelSegments[currentSegmentIndex].rightInput);
        }
        else if (GameInputManager.InteractInput)
        {
            AddCharacterToName(wheelSegments[currentSegmentIndex].upInput);
        }
        else if (GameInputManager.CacheInput)
        {
            AddCharacterToName(wheelSegments[currentSegmentIndex].leftInput);
        }
    }

    void AddCharacterToName(string character)
    {
        // Keeps the cursor at the end. A '_' is removed with Replace, and a trailing space is
        // dropped with Remove; then the string is added followed by the same cursor, so "AB_" plus
        // "C" becomes "ABC_".
        string temp = string.Empty;

        if (playerName.text.Contains("_"))
        {
            temp = "_";

            playerName.text = playerName.text.Replace("_", string.Empty);
        }
        else
        {
            temp = " ";
            playerName.text = playerName.text.Remove(playerName.text.ToCharArray().Length - 1);
        }
            playerName.text += character + temp;
    }

    void InputComplete()
    {
        SaveLoad.CreateFolderIfNotFound("Challenge Room Winners");
        // The trailing cursor is removed, and the name serves as both the file name inside the
        // folder and the file's contents.
        SaveLoad.WriteToTextFile("Challenge Room Winners//" + playerName.text.Remove(playerName.text.ToCharArray().Length - 1), playerName.text.Remove(playerName.text.ToCharArray().Length - 1));

        inputActive = false;

        // The fade-out runs in Update only while the player is still inside the trigger.
        fadingOutSprites = true;

        cinematic.StartCinematic();
    }
}
