/*
 * Steers a seagull toward a target point near the player's ship. The target is re-chosen every 4
 * or 5 unscaled seconds, and the wing animation alternates each time. Static flags shared by all
 * seagulls raise targets to height 200 while dark is set or for 60 seconds after Fire.
 */
using UnityEngine;

public class Seagull : MonoBehaviour  {

	public Vector3 tPos;
	public Vector3 lastPos;
	public bool gliding = true;
	float time = 0;

	public float speed = 15;
	Animation anim;
	[HideInInspector]
	public static bool dark;
	[HideInInspector]
	public static float fireTimer;


	void Awake()
	{

		anim = GetComponent<Animation>();

	}
		
	void Start()
	{
		speed = Random.Range(18f,25f);

		if (MultiplayerGame.instance)
			if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
				Destroy(gameObject);
	}

	void Update()
	{
		// If the transform moved since this script last set it, the target is shifted by the
		// reverse of that move, keeping its height.
		if(lastPos != transform.position)
		{
			float y = tPos.y;
			tPos += lastPos - transform.position;
			tPos.y = y;
		}


		Vector3 direction = (transform.position - tPos);
		direction.y =0;
		// The dot product of forward with the target-to-bird direction gives a yaw rate of up to
		// 90 degrees per second, either way.
		float currentRot = Vector3.Dot(transform.forward, direction.normalized);

		transform.Rotate(0,currentRot * -90 * Time.deltaTime,0);

		//mover
		transform.position = transform.position - transform.right * speed * Time.unscaledDeltaTime;



		//altura
		if(transform.position.y  < tPos.y - 3)//subir
		{
			transform.position = new Vector3(transform.position.x,transform.position.y + 10 * Time.deltaTime,transform.position.z);
		}
		else if(transform.position.y  > tPos.y)//baixar
		{
			transform.position = new Vector3(transform.position.x,transform.position.y - 5 * Time.deltaTime,transform.position.z);
		}


		lastPos = transform.position;

		if(time < Time.unscaledTime )
		{
			GenerateNewTargetPos();
			// Random.Range with ints excludes the maximum, so the delay is 4 or 5 seconds.
			time = Time.unscaledTime + Random.Range( 4, 6) ;
			if(gliding)
			{
				anim.Play("SeagullWingsBeat_ANIM");
				gliding = false;
			}
			else
			{
				anim.Play("SeagullFly_ANIM");
				gliding = true;
			}
		}
	}

	void GenerateNewTargetPos()
	{
		
		Ship ship = ShipControl.GetShip();

		if(!ship)
			tPos = transform.position - transform.forward * 300;
		else
			tPos = ship.transform.position  + new Vector3(5,0,5) * Random.Range(-30,30);
		
		if(CantFly())
			tPos.y = 200;
		else
			tPos.y = Random.Range(15,35);

	}

	public static void Fire()
	{
		fireTimer = Time.time + 60;
	}

	public static bool CantFly()
	{


		return 
			fireTimer > Time.time ||
			dark;

	}
}
