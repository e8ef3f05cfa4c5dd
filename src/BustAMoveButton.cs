/*
 * Drives one rhythm-game button: it fades in over its first second, slides along local x toward a
 * target of 8, and within 0.5 of it asks the manager whether its lane will accept it. Update runs
 * the steps in a fixed order each frame, and the state field decides which of them act. Near the
 * target the sprite fades out, and an accepted button then reports the lane's end and destroys
 * itself.
 */
using UnityEngine;

public class BustAMoveButton : MonoBehaviour
{
	private BustAMove manager;
	
	public int lane;
	public Vector3 position = Vector3.zero;
	public float speed;
	
	private Transform myTransform;
	private Transform playerTransform;
	
	private float lifetime;
	private tk2dSprite sprite;

	private ButtonState state;

	private float perfectX = 8.0f;
	
	public void Init(BustAMove _manager, int _lane, float _speed, Transform player, Transform spawnSlot)
	{
		this.manager = _manager;
		this.lane = _lane;
		this.speed = _speed;
		this.myTransform = this.transform;
		this.myTransform.parent = spawnSlot;
		this.position = Vector3.zero + (Vector3.forward * -0.1f);
		this.playerTransform = player;
	}
	
	private void Start()
	{
		sprite = GetComponent<tk2dSprite>();
	}
	
	private void Update()
	{
		this.lifetime += Time.deltaTime;
		
		FadeButtonIn();
		MoveAlongTrack();
		CanButtonBeBusted();
		DidButtonExpire();
	}
	
	private void FadeButtonIn()
	{
		if(state == ButtonState.FadingIn)
		{
			this.sprite.color = new Color(1,1,1,Mathf.Clamp(lifetime,0,1));
			
			if(this.sprite.color.a > 0.99f)
			{
				this.sprite.color = Color.white;
				
				this.state = ButtonState.MoveAlongTrack;
			}
		}
	}
	
	private void MoveAlongTrack()
	{
		if(state != ButtonState.GotBusted)
		{
			// Movement also runs during fade-in, and the cap at perfectX keeps the button parked
			// at the target.
			position = new Vector3(Mathf.Min(position.x + (Time.deltaTime * speed), perfectX), position.y, position.z);
			this.myTransform.localPosition = position;
		}
	}
	
	private void CanButtonBeBusted()
	{
		if(state == ButtonState.MoveAlongTrack)
		{
			if(position.x > perfectX - 0.5f)
			{
				if(manager.ButtonReadyToPress(lane, this))
				{
					this.state = ButtonState.CanBeBusted;
				}
			}
		}
	}
	
	private void DidButtonExpire()
	{
		// Alpha drops by 4 per second, so a fully opaque button vanishes in about a quarter of a
		// second.
		if(position.x >= perfectX-0.02f)
		{
			this.sprite.color = new Color(this.sprite.color.r, this.sprite.color.g, this.sprite.color.b, this.sprite.color.a - (Time.deltaTime*4) );
			
			if(state == ButtonState.CanBeBusted)
			{
				if(sprite.color.a < 0.01f)
				{
					manager.ButtonReachedEnd(lane);
					Destroy(this.gameObject);
				}
			}
		}
	}

	private float CalculateYPos()
	{
		return 4 + (lane * 1);
	}

	public string ButtonBusted()
	{
		// Example: an x of 7.85 gives a diff of 0.15, graded AWESOME; the MEH branch returns
		// early, so the sprite is not tinted green.
		float diff = Mathf.Abs(perfectX - this.position.x);
		string text;
		if(diff < 0.1f)
		{
			text = "PERFECT!";
		}
		else if(diff < 0.2f)
		{
			text = "AWESOME";
		}
		else if(diff < 0.3f)
		{
			text = "COOL";
		}
		else if(diff < 0.45f)
		{
			text = "OK";
		}
		else
		{
			return "MEH";
		}

		this.sprite.color = Color.green;
		return text;
	}
	
	private enum ButtonState
	{
		FadingIn,
		MoveAlongTrack,
		CanBeBusted,
		GotBusted,
	}
}
