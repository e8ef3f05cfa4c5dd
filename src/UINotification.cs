/*
 * Runs one on-screen notification slot. Start caches the icon, button and text children, follows
 * input-display changes and registers the slot with UINotificationManager. The manager then calls
 * Setup to fill the slot, Push to raise it by its own height and Slide to move it off sideways.
 * Positions are tracked unsnapped in virtualPosition and written to the transform snapped to 1/64
 * steps. The slot counts as in use from Setup until its slide finishes, after which the manager
 * may reuse it.
 */
using System;
using System.Collections;
using UnityEngine;

public class UINotification : MonoBehaviour
{
    private Transform myTransform;
    private tk2dSprite icon;
    private tk2dSpriteAnimator button;
    private tk2dTextMesh text;

    /// <summary>
    /// Holds the unsnapped position that the push and slide animations accumulate into.
    /// localPosition gets this value rounded toward zero to a 1/64 step.
    /// </summary>
    private Vector3 virtualPosition;
    /// <summary>
    /// Holds the slot size once Setup adds the manager's spacing. y sets how far a push moves and x
    /// how far a slide moves, both divided by 64.
    /// </summary>
    private Vector2 dimensions;

    private string id;
    public string ObjectID { get { return id; } }

    private UINotificationManager.NotificationType notificationType;
    public UINotificationManager.NotificationType NotificationType { get { return notificationType; } }

    bool inUse;
    public bool InUse { get { return inUse; } }

    private float pushTime;
    private AnimationCurve pushCurve;

    private float slideTime;
    private AnimationCurve slideCurve;

    // Use this for initialization
    void Start()
    {
        myTransform = transform;
        icon = myTransform.FindChild("Icon").GetComponent<tk2dSprite>();
        button = myTransform.FindChild("Button").GetComponent<tk2dSpriteAnimator>();
        text = myTransform.FindChild("Text").GetComponent<tk2dTextMesh>();

        dimensions = GetComponent<tk2dSlicedSprite>().dimensions;

        GameInputManager.AttachToDisplayChange(InputChanged);
        InputChanged();

        // Relies on the manager's Awake having already set its static instance.
        UINotificationManager.AddNotificationToList(this);
    }

    #region [ Public Methods ]

    public void Setup(UINotificationManager.NotificationType type, string content, string objectID, Vector2 additionalSpacing)
    {
        id = objectID;
        inUse = true;

        // Coroutines are started by name, so they can be stopped by name here. This lets a reused
        // slot drop any push, slide or pending timed slide left from its previous message.
        StopCoroutine("PushAnim");
        StopCoroutine("SlideAnim");
        StopCoroutine("SlideAfterTime");

        notificationType = type;
        
        // buttom
        if (notificationType == UINotificationManager.NotificationType.ChallengeRoomChallenge ||
            notificationType == UINotificationManager.NotificationType.FakeBoss ||
            notificationType == UINotificationManager.NotificationType.DLCStore)
        {
            // These three types show no button prompt; the button sprite is made fully transparent
            // rather than disabled.
            button.Sprite.color = Color.clear;
        }
        else
        {
            button.Sprite.color = Color.white;
        }

        // Each type adds a heading to the text where it has one, sets or animates the icon, resets
        // the icon's scale and plays a sound. A type not listed, such as None, leaves the previous
        // text and icon in place.
        switch (notificationType)
        {
            case UINotificationManager.NotificationType.Item:
                content = "New Item\n" + content;
                text.text = content;
                icon.SetSprite("UI_NOTIFICATION_INVENTORY");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification FX");
                break;

            case UINotificationManager.NotificationType.Memory:
                content = "New Memory\n" + content;
                text.text = content;
                icon.SetSprite("UI_NOTIFICATION_GEMPROGRESS");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification FX");
                break;

            case UINotificationManager.NotificationType.PrimaryQuest:
                content = "New Quest:\n" + content;
                text.text = content;
                icon.SetSprite("UI_MAP_PRIMARYQUEST_ICON");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification FX");
                break;

            case UINotificationManager.NotificationType.PrimaryQuestComplete:
                content = "Quest Complete:\n" + content;
                text.text = content;
                icon.GetComponent<tk2dSpriteAnimator>().Play("PrimaryQuestComplete");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification (mission complete)");
                break;

            case UINotificationManager.NotificationType.Quest:
                content = "New Quest:\n" + content;
                text.text = content;
                icon.SetSprite("UI_MAP_SIDEQUEST_ICON");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification FX");
                break;

            case UINotificationManager.NotificationType.QuestComplete:
                content = "Quest Complete:\n" + content;
                text.text = content;
                icon.GetComponent<tk2dSpriteAnimator>().Play("SideQuestComplete");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification (mission complete)");
                break;

            case UINotificationManager.NotificationType.ChallengeRoomChallenge:

                text.text = content;
                icon.GetComponent<tk2dSprite>().SetSprite("UI_NOTIFICATION_CHALROOMCHALLENGE");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification (mission complete)");
                break;

            case UINotificationManager.NotificationType.FakeBoss:

                text.text = content;
                icon.GetComponent<tk2dSpriteAnimator>().Play("PrimaryQuestComplete");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification (mission complete)");
                break;

            case UINotificationManager.NotificationType.DLCStore:

                text.text = content;
                icon.GetComponent<tk2dSpriteAnimator>().Play("UI_MAP_SIDEQUEST_ICON");
                icon.GetComponent<tk2dSprite>().scale = Vector3.one;

                // play audio
                LevelAudioManager.Play("Notification FX");
                break;
        }

        dimensions = GetComponent<tk2dSlicedSprite>().dimensions;
        dimensions += additionalSpacing;

        // Places the slot left by the extra width, scaled by 1/64 like the other sizes, and at y
        // 0, so earlier pushes do not carry over.
        myTransform.localPosition = new Vector3(-additionalSpacing.x * (1f / 64f), 0f, 0f);

        virtualPosition = myTransform.localPosition;
    }

    public void Push(float newPushTime, AnimationCurve newPushCurve)
    {
        pushTime = newPushTime;
        pushCurve = newPushCurve;

        // A push still running from an earlier call is not stopped, so overlapping pushes each add
        // their own full rise.
        StartCoroutine("PushAnim");
    }

    public void Push(float newPushTime, float newSlideTime, float screenTime, AnimationCurve newPushCurve, AnimationCurve newSlideCurve)
    {
        pushTime = newPushTime;
        pushCurve = newPushCurve;
        slideTime = newSlideTime;
        slideCurve = newSlideCurve;
        StartCoroutine("PushAnim");
        // The timed slide starts only on this overload, which the manager uses just for the newest
        // slot.
        StartCoroutine("SlideAfterTime", screenTime);
    }

    #endregion

    #region [ Coroutines ]

    IEnumerator PushAnim()
    {
        float lastEval = 0;
        float newEval = 0;

        float pushLerp = 0f;
        float remainder = 0f;
        while (pushLerp < 1f)
        {
            // A pushTime of 0 makes this step infinite, which is clamped to 1, so the move
            // completes in one frame.
            pushLerp += Time.deltaTime / pushTime;
            pushLerp = Mathf.Min(pushLerp, 1f);

            // Only the change in curve value since the last frame is added. The total rise is
            // therefore (curve(1) - curve(0)) times height/64, and it stacks with other pushes and
            // the current position.
            newEval = pushCurve.Evaluate(pushLerp) * (dimensions.y / 64f);

            virtualPosition.y += newEval - lastEval;
            // C# % keeps the sign, so values snap toward zero: y 0.03 leaves a remainder of
            // 0.014375 and is drawn at 0.015625, while y -0.03 is drawn at -0.015625.
            remainder = virtualPosition.y % (1f / 64f);
            myTransform.localPosition = new Vector3(myTransform.localPosition.x, virtualPosition.y - remainder, 0f);

            lastEval = newEval;

            // Yielding a plain value resumes the loop on the next frame.
            yield return false;
        }
    }

    IEnumerator SlideAfterTime(float screenTime)
    {
        yield return new WaitForSeconds(screenTime);
        Slide(slideTime, slideCurve);
    }

    public void Slide(float newSlideTime, AnimationCurve newSlideCurve)
    {
        slideTime = newSlideTime;
        slideCurve = newSlideCurve;

        StartCoroutine("SlideAnim");
    }

    IEnumerator SlideAnim()
    {
        // Unlike the push, the slide sets x absolutely, as the starting x plus the curve value
        // times width/64. When the loop ends the slot is marked free for the manager's next
        // free-slot search.
        float horizontalPos = virtualPosition.x;

        float slideLerp = 0f;
        float remainder = 0f;
        while (slideLerp < 1f)
        {
            slideLerp += Time.deltaTime / slideTime;
            slideLerp = Mathf.Min(slideLerp, 1f);

            virtualPosition.x = horizontalPos + pushCurve.Evaluate(slideLerp) * (dimensions.x / 64f);

            remainder = virtualPosition.x % (1f / 64f);
            myTransform.localPosition = new Vector3(virtualPosition.x - remainder, myTransform.localPosition.y, 0f);

            yield return false;
        }

        // Done!
        inUse = false;
    }
    #endregion

    private void InputChanged()
    {
        // Shows the button graphic for the Map input under the current input display. Start
        // registers this method so it reruns on each display change.
        button.Play(GameInputManager.GetButtonName("Map", false));
    }
}
