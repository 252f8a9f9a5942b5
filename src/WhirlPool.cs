/*
 * Whirlpool that pulls and damages a ship inside its sphere trigger while spinning its visual. The
 * ship's components are found on entry, pulling happens each physics step, and leaving the trigger
 * resets the pull.
 */
using UnityEngine;
using DG.Tweening;

public class WhirlPool : MonoBehaviour {

	Transform shipTransform;
	float size;
	float maxDragForce;

	Player player;
	Rigidbody rigid;
	Health health;

	bool pullShip;
	[Range(0.0f, 5.0f)]
	public float RotateSpeed = 3f;
	bool rotating = true;

	public GameObject whirlPool;
	Transform whirlPoolTransform;

	public float DamagePerSecond = 0.075f;

	private void Awake()
	{
		size = GetComponent<SphereCollider>().radius;
		whirlPoolTransform = whirlPool.transform;
	}

	void OnTriggerEnter(Collider other)
	{
		shipTransform = other.transform.root.transform;

		player = shipTransform.GetComponent<Player>();
		rigid = player.Rigidbody;
		health = shipTransform.GetComponent<Health>();

		// The pull ceiling is half the ship's speed.
		maxDragForce = player.Speed * 0.5f;

		pullShip = true;
	}

	void OnTriggerExit(Collider other)
	{
		shipTransform = null;
		player.SetPullForce(0f,this.transform.position);

		pullShip = false;
	}

	void PullShip()
	{
		float angle = CalculateDragForce();

		// The distance factor goes from 1 at the centre to 0 at the collider radius.
		float distManip = 1 - (Vector3.Distance (this.transform.position, shipTransform.position) / size);

		// With speed 10, the ceiling is 5. A dot of 0.5 gives 0.7, and halfway out gives 0.5, so
		// the force is 6 and the damage is 0.45 per physics step.
		float totalForce = maxDragForce * (angle + distManip);

		health.TakeDamage(totalForce * DamagePerSecond, ProjectileType.None);
		player.SetPullForce (totalForce, this.transform.position);
	}

	float CalculateDragForce()
	{
		Vector3 playerForward = player.transform.TransformDirection (Vector3.right);
		Vector3 towardCenter = this.transform.position - player.transform.position;

		float angle = Vector3.Dot (playerForward.normalized, towardCenter.normalized);

		// The result lies between 0.2 and 1.2.
		return Mathf.Abs (angle) + 0.2f;
	}

	// Update is called once per frame
	void Update ()
	{
		RotateWhirlPool ();
	}

	void FixedUpdate()
	{
		if(pullShip)
		{
			PullShip();
		}
	}

	void RotateWhirlPool()
	{
		if(rotating)
		{
			rotating = false;
			// The rotating flag stops new tweens from starting until both half turns finish.
			// RotateSpeed is the duration of each half turn, so larger values spin slower.
			whirlPoolTransform.DORotate(new Vector3(0,180,0), RotateSpeed, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() => RotateHalfway());
		}
	}

	void RotateHalfway()
	{
		whirlPoolTransform.DORotate(new Vector3(0,359.9f,0), RotateSpeed, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() => RotateDone());
	}

	void RotateDone()
	{
		whirlPoolTransform.localEulerAngles = new Vector3 (0,0,0);
		rotating = true;
	}
}
