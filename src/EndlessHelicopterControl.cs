/*
 * Drone add-on that bobs up and down over a random vertical range until something hits it, then
 * falls under physics. A hit stops the Move coroutine and hands the body to the rigidbody. It
 * stays fallen, even across re-enables, until ResetAdd puts it back at its local origin with fresh
 * bounds and restarts the bobbing.
 */
using System.Collections;
using UnityEngine;

public class EndlessHelicopterControl : BasePlatformAdd
{
	[SerializeField] private AnimationCurve moveCurve;

	[SerializeField] private GameObject helicopterFallParticlesGo;
	[SerializeField] private GameObject shadow;

	private Transform movedTransform;
	private GameManager gameManager;
	private Animator animator;
	private AudioSource aSource;
	private Rigidbody helicopterRig;
	private Coroutine moveCoroutine;
	private ParticlesManager particlesManager;
	
	private float lastPosX;
	private float curveLenght;
	private float startY;
	private float endY;
	private bool kickedHelicopter;
	private bool inited;
	
	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		curveLenght = moveCurve.keys[moveCurve.length - 1].time;
		
		gameManager = ServiceProvider.GameManager;
		particlesManager = ServiceProvider.ParticlesManager;
		
		helicopterRig = GetComponent<Rigidbody>();
		aSource = GetComponent<AudioSource>();
		animator = GetComponent<Animator>();

		movedTransform = transform;
		inited = true;
	}

	private void OnEnable()
	{
		if (kickedHelicopter)
		{
			return;
		}
		
		SetSettings();
		moveCoroutine = StartCoroutine(Move());
	}

	private void OnDisable()
	{
	}

	private IEnumerator Move()
	{
		var startTime = Time.time;
		while (true)
		{
			// Y follows the curve between the random bounds, evaluated on elapsed time with no
			// end, so the curve's wrap mode decides what happens after its last key; x is kept and
			// z is pinned to 0.
			var posY = Mathf.LerpUnclamped(startY, endY, moveCurve.Evaluate(Time.time - startTime));
			movedTransform.position = new Vector3(movedTransform.position.x, posY, 0);
			yield return null;
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (kickedHelicopter) return;

		lastPosX = movedTransform.localPosition.x;
		kickedHelicopter = true;
		SoundManager.Play("droneAction");
		SoundManager.Play("droneFalls");
		particlesManager.EmitSystem(helicopterFallParticlesGo, true);
		
		if (moveCoroutine != null)
		{
			StopCoroutine(moveCoroutine);
		}

		animator.enabled = false;
		aSource.enabled = false;
		
		helicopterRig.isKinematic = false;
		// Integer Random.Range excludes its max, so the sideways kick is -50 to 49 and the spin is
		// -10 to 9.
		helicopterRig.AddForce(Random.Range(-50, 50), 0, 0, ForceMode.VelocityChange);
		helicopterRig.AddTorque(0, Random.Range(-10, 10), 0, ForceMode.VelocityChange);

		shadow.SetActive(false);
	}

	public override void ResetAdd()
	{
		// This lets ResetAdd work even if Awake has not run yet.
		if (!inited)
		{
			Init();
		}
		
		SetSettings();

		helicopterRig.isKinematic = true;
		kickedHelicopter = false;
		movedTransform.localPosition = Vector3.zero;
		movedTransform.localRotation = Quaternion.identity;

		shadow.SetActive(true);
		
		animator.enabled = true;
		
		if (moveCoroutine != null)
		{
			StopCoroutine(moveCoroutine);
		}

		// StartCoroutine cannot run on an inactive object; OnEnable restarts the bobbing when the
		// object becomes active.
		if (movedTransform.gameObject.activeInHierarchy)
		{
			moveCoroutine = StartCoroutine(Move());
		}
	}

	private void SetSettings()
	{
		// These use the int overloads, so startY is 0 to 29 and endY is 40 to 69, which leaves at
		// least 11 units between the bounds.
		startY = Random.Range(0, 30);
		endY = Random.Range(40, 70);

		aSource.enabled = gameManager.playerDataU1.sound;
	}
}
