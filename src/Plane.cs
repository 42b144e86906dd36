/*
 * Flies a Rigidbody. Each physics step sums simple weight, buoyancy, thrust and drag forces, turns
 * the nose toward the velocity, applies roll and altitude torques from the steer inputs, and wraps
 * the position at the map edges. Each frame it saves the last upright pose for terrain recovery,
 * moves the interior to its handle, and places marker spheres along a path predicted step by step.
 * The same prediction is drawn as gizmos.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class Plane : MonoBehaviour
{
#pragma warning disable 0414
	[Range(-1,1)]
	public float    steerRoll,
	                steerPitchXXX,
	                steerAltitude;

	public GameObject interiorHandle;
	public GameObject interior;

	Rigidbody       body;
	Transform[]     projectedPathSpheres;

	public AnimationCurve liftByAngle;
	public AnimationCurve dragByAngle;

	[Range(0,1)]
	public float    SteerMult       = 1f;
	public float    SteerLerp       = 1f;
	public float    MaxVelocity     = 2f;
	public float    PredictTime     = 1f;
	public int      PredictSpheres  = 10;
	public float    dirByBodyVelLerp= 1f;

	Vector3         goodPosition;
	Vector3         goodFwd;

	void Start()
	{
		var projectedPath = new GameObject("Projected Path Spheres");
		projectedPathSpheres = new Transform[PredictSpheres];

		for (int i = 0; i < projectedPathSpheres.Length; i++)
		{
			var sphere = projectedPathSpheres[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
			sphere.parent = projectedPath.transform;

			// With the collider removed, the markers are visual only and add no physics contacts.
			DestroyImmediate(sphere.GetComponent<Collider>());

			sphere.gameObject.layer = LayerMask.NameToLayer("ExteriorObject");

			Renderer rend = sphere.GetComponent<Renderer>();
			rend.material.color = Color.green;
		}

		body = GetComponent<Rigidbody>();
		body.velocity = transform.forward * MaxVelocity;
		PredictTime = Game.instance.beatPeriod;
	}

	void DrawF(Vector3 f, Color c)
	{
		Debug.DrawLine(transform.position, transform.position + f * 10f, c);
	}

	void FixedUpdate()
	{
		Vector3 right = Vector3.ProjectOnPlane(transform.right, Vector3.up);
		Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
		
		Debug.DrawLine(transform.position, transform.position + right * 10f, Color.red);
		Debug.DrawLine(transform.position, transform.position + forward * 10f, Color.black);

		float rollDot      = Vector3.Dot(transform.up, right);
		float forwardDot   = Vector3.Dot(transform.up, forward);
		float rollAngle    = Mathf.Acos(rollDot)    * Mathf.Rad2Deg - 90f;
		float forwardAngle = Mathf.Acos(forwardDot) * Mathf.Rad2Deg - 90f;

		var force_weight   = Vector3.down;
		// Buoyancy ranges from 0 to 2 depending on how far the local up faces world forward; level
		// flight gives 1, which cancels the weight.
		var force_buoyancy = Vector3.up * (1f + Vector3.Dot(transform.up, Vector3.forward));
		var force_fwd      = transform.forward;
		// The Min(0, ...) means drag acts only when forward speed exceeds MaxVelocity, pushing
		// back by the excess; for example, speed 3 with a maximum of 2 gives -1 along forward.
		var force_drag     = transform.forward * Mathf.Min(0, MaxVelocity - Vector3.Dot(transform.forward, body.velocity));
		var force_total    = force_buoyancy + force_fwd + force_drag + force_weight;

		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(body.velocity, transform.up), dirByBodyVelLerp * Time.fixedDeltaTime);


		DrawF(force_weight, Color.gray);
		DrawF(force_buoyancy, Color.magenta);
		DrawF(force_fwd, Color.blue);
		DrawF(force_drag, Color.cyan);
		// Only the vertical component is scaled ninefold; in level flight it stays zero, because
		// buoyancy and weight cancel.
		force_total.y *= 9f;
		body.AddForce(force_total);

		
		const float WORLD_Y_MAX = 30f;
		// steerAltitude -1..1 maps to a wanted height of 0..30. For example, steer 0 wants 15, and
		// at height 0 the pitch torque works out to (15 - 0) / 30 × 2 = 1.
		float wantY = Mathf.Lerp(0f, WORLD_Y_MAX, Mathf.InverseLerp(-1, 1, steerAltitude));
		float yDelta = (wantY - transform.position.y) / WORLD_Y_MAX;
		yDelta *= 2f;

		float rollForce    = (rollDot - steerRoll * SteerMult);
		float forwardForce = yDelta;
		
		body.AddRelativeTorque(rollForce * Vector3.forward);
		body.AddTorque(forwardForce * right);


		Vector3 p = transform.position;
		// Wraps x and z independently: dropping below -30 reappears at 480, and passing 500
		// reappears at 0.
		if (p.x < -30f) p.x = 480f;
		if (p.x > 500f) p.x = 0;
		if (p.z < -30f) p.z = 480f;
		if (p.z > 500f) p.z = 0;
		if (p != transform.position)
		{
			transform.position = p;
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Checkpoint"))
		{
			Destroy(col.gameObject);
			Game.instance.checkpoints++;
		}
	}

	void OnCollisionEnter(Collision col)
	{
		if (col.collider.GetComponent<Terrain>() != null)
		{
			// On terrain contact, the craft returns to the last upright pose at a height of at
			// least 15, faces its flattened forward at MaxVelocity, and has its spin cleared.
			goodPosition.y = Mathf.Max(15f, goodPosition.y);
			transform.position = goodPosition;
			transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(goodFwd, Vector3.up), Vector3.up);
			body.velocity = transform.forward * MaxVelocity;
			body.angularVelocity = Vector3.zero;
		}
	}

	void Update()
	{
		// A pose is saved for recovery only when up is within about 32 degrees of vertical, that
		// is, when the dot product exceeds 0.85.
		if (Vector3.Dot(transform.up, Vector3.up) > 0.85f)
		{
			goodPosition = transform.position;
			goodFwd = transform.forward;
		}

		interior.transform.position = interiorHandle.transform.position;
		interior.transform.rotation = interiorHandle.transform.rotation;

		int i = 0;
		foreach (var step in PredictiveLine(projectedPathSpheres.Length))
		{
			projectedPathSpheres[i++].position = step.Value;
		}
	}

	IEnumerable<KeyValuePair<Vector3, Vector3>> PredictiveLine(int amt)
	{
		Vector3 pos = transform.position;
		Vector3 vel = body != null ? body.velocity : transform.forward;

		Gizmos.color = Color.magenta;

		// The first step reaches the next beat, and each later step spans PredictTime; with the
		// default timings that might be 0.4 s first, then 4 s per step.
		float period = Game.instance ? Game.instance.nextBeatTime : 1f;

		for (int i = 0; i < amt; i++)
		{
			var next = pos + vel * period;
			period = PredictTime;
			yield return new KeyValuePair<Vector3, Vector3>(pos, next);
			pos = next;

			Vector3 weight   = Vector3.down;
			Vector3 lift     = transform.up;
			Vector3 thrust   = transform.forward;
			Vector3 drag     = transform.forward * Mathf.Min(0, MaxVelocity - Vector3.Dot(transform.forward, vel));
			Vector3 accel  = weight + lift + thrust + drag;
			vel += accel * PredictTime;
		}
	}
	
	public float rollAngle
	{
		get
		{
			// Negates the z Euler angle and folds it into -180..180. For example, z 10 gives -10,
			// and z 350 gives -350 + 360 = 10.
			float roll = -transform.localRotation.eulerAngles.z;
			if (roll < -180)
				roll += 360;
			return roll;
		}
	}

	void OnDrawGizmos()
	{
		var body = GetComponent<Rigidbody>();
		Gizmos.DrawLine(transform.position, transform.position + body.velocity);
		Gizmos.color = Color.magenta;
		foreach (var step in PredictiveLine(PredictSpheres))
		{
			var pos  = step.Key;
			var next = step.Value;
			if (Input.GetKey(KeyCode.D))
			{
				Debug.DrawLine(pos, next, Color.cyan, 15);
			}
			Gizmos.DrawLine(pos, next);
		}
		if (Vector3.Dot(transform.up, Vector3.up) <= 0.85f)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, 5);
		}
	}
}
