using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Car/CarParticleControl")]
[RequireComponent(typeof (CarControl))]
/// <summary>
/// it modulates the output of particle systems, i.e., make the Exhaust opacity increase with RPM and Throtle..
/// </summary>
public class CarParticleControl : MonoBehaviour
{
	CarControl car;
	public int collisionPivotCount = 1;			// How many points of contact can show particle from front and back.
	// These values assigned on prefab
	public Object Exhaust;						// Exhaust fumes Particle System.
	public Transform[] ExhaustPivots;
	ParticleEmitter[] exhaustEmitters;
	public Object EngineHeat;					// Eaten air from radiator.
	public Transform[] EngineHeatPivots;
	ParticleEmitter[] engineHeatEmitters;
	public Object Collision;					// Sparkles from collisions
	ParticleEmitter[][] collisionEmitters;
	Transform[] collisionPivots;
	Dictionary<CarControl.Wheel,AnimationControl> wheelVelocity;		// Tires skid emitters (not used in this version).
	Dictionary<CarControl.Wheel,AnimationControl> springCompression;	// Tires dust emitters (not used in this version).


	// Use this for initialization
	void Start ()
	{
	}
	
	bool inited = false;
	public void Init()
	{
		if ( !inited )
		{
			car = GetComponent<CarControl>();
			CreateEmitters();
			inited = true;
		}
	}
	
	float lastThrottle = 0;
	float currExhaustLevel = 0;

	// Update is called once per frame
	void Update ()
	{
		if (inited)
		{
			foreach (CarControl.Wheel w in car.allWheels)
			{
				// set wheel velocity (if its in the list!)
				AnimationControl ac;
				if (wheelVelocity != null)
				{
					if (wheelVelocity.ContainsKey(w))
					{
						ac = wheelVelocity[w];
						if (w.Collider.onGround)
						{
							float val = Mathf.Abs(w.Collider.angularVelocity);
							
							ac.AnimState = Mathf.Clamp01(val/50.0f);
						}
						else
						{
							ac.AnimState = 0;
						}
					}
				}
				
				if (springCompression != null)
				{
					// spring compression (or tyre rolling for non-free wheels?)
					if ( springCompression.ContainsKey (w) )
					{
						ac = springCompression[w];

						if ( w.Collider.onGround )
						{
							float velFactor = Mathf.Clamp01( Mathf.Abs( w.Collider.angularVelocity ) / 50.0f );
							float f = ( w.Collider.compression - 0.37f ) * 2 * velFactor;
							ac.AnimState = Mathf.Clamp01( f );
						}
						else
						{
							ac.AnimState = 0;
						}
					}
				}
			}


			// exhaust
			if (exhaustEmitters != null)
			{
				// (NB: ideally we'd use a controlled variable simulating the exhaust flow rather than throttle...)
				// if increase in throttle, then increasing emission to max
				if ( car.Throttle-lastThrottle > 0.0f)
				{
						currExhaustLevel = 1.0f;
				}
				lastThrottle = car.Throttle;
			
				float lo = Mathf.Lerp (5, 50, currExhaustLevel);
				float hi = Mathf.Lerp (30, 100, currExhaustLevel);
				foreach (ParticleEmitter emitter in exhaustEmitters)
				{
					emitter.minEmission = lo;
					emitter.maxEmission = hi;
				}

				currExhaustLevel -= Time.deltaTime;
			}
		}
	}

	void CreateEmitters ()
	{
		// init dictionary
		wheelVelocity = new Dictionary<CarControl.Wheel, AnimationControl>();
		springCompression = new Dictionary<CarControl.Wheel, AnimationControl>();
		
		CreateExhaustEmitter();
		CreateEngineHeatEmitter();
		CreateCollisionEmitter();
	}

	// re-assigns a wheel dust emitter
	void SetWheelVelocity (CarControl.Wheel w, Object o)
	{
		// remove old
		if (wheelVelocity.ContainsKey(w))
		{
			Object.Destroy(wheelVelocity[w].gameObject);
			wheelVelocity.Remove(w);
		}
		
		// add new
		if (o != null)
		{
			wheelVelocity.Add(w, CreateTireEmitter(w, o));
		}
	}

	void SetSpringCompression (CarControl.Wheel w, Object o)
	{
		// remove old
		if (springCompression.ContainsKey(w))
		{
			Object.Destroy(springCompression[w].gameObject);
			springCompression.Remove(w);
		}
		
		// add new
		if (o != null)
		{
			springCompression.Add(w, CreateTireEmitter(w, o));
		}
	}
	
	float[] nextCollisionTimes;

	void CreateCollisionEmitter ()
	{
		// get all particles
		if (Collision != null)
		{
			collisionPivots = new Transform[collisionPivotCount];
			collisionEmitters = new ParticleEmitter[collisionPivotCount][];
			nextCollisionTimes = new float[collisionPivotCount];
			
			for (int i = 0; i < collisionPivotCount; i++)
			{
				GameObject go = Instantiate (Collision) as GameObject;
				go.name = "CollisionEmitters" + i;

				collisionEmitters[i] = go.GetComponentsInChildren<ParticleEmitter>();
				collisionPivots[i] = go.transform;
				collisionPivots[i].parent = transform;
				collisionPivots[i].localPosition = Vector3.zero;
				collisionPivots[i].localRotation = Quaternion.Euler(Vector3.zero);
				nextCollisionTimes[i] = 0.0f;
			}
		}
	}

	void CreateExhaustEmitter ()
	{
		// get all particles
		if (ExhaustPivots != null && Exhaust != null)
		{
			exhaustEmitters = new ParticleEmitter[ExhaustPivots.Length];

			int i = 0;
			
			foreach (Transform t in ExhaustPivots)
			{
				GameObject go = Instantiate (Exhaust) as GameObject;

				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.Euler(Vector3.zero);
				exhaustEmitters[i++] = go.GetComponent<ParticleEmitter>();
			}
		}
	}
	
	void CreateEngineHeatEmitter ()
	{
		// get all particles
		if (EngineHeatPivots != null && EngineHeat != null)
		{
			engineHeatEmitters = new ParticleEmitter[EngineHeatPivots.Length];
			
			int i = 0;
			
			foreach (Transform t in EngineHeatPivots)
			{
				GameObject go = Instantiate (EngineHeat) as GameObject;
				
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.Euler(Vector3.zero);
				engineHeatEmitters[i++] = go.GetComponent<ParticleEmitter>();
			}
		}
	}

	AnimationControl CreateTireEmitter (CarControl.Wheel w, Object particlePrefab)
	{
		GameObject go = Instantiate (particlePrefab) as GameObject;

		AnimationControl pe = go.GetComponent<AnimationControl>();

		go.transform.parent = w.WheelGraphic;
		go.transform.localPosition = new Vector3(0, -w.Collider.radius, 0);
		go.transform.localRotation = Quaternion.Euler(Vector3.zero);
		return pe;
	}

	void OnCollisionEnter (Collision collInfo)
	{
		if (Collision != null)
		{
				if (collInfo.impactForceSum.magnitude > 15)
				{
					if (collInfo.contacts[0].thisCollider.gameObject.layer == car.CarLayer || collInfo.contacts[0].otherCollider.gameObject.layer == car.CarLayer)
					{
						// only deal with one collision for now (i.e. fill emitters from [0] upwards, find first
						// available point).

						for ( int i = 0; i < nextCollisionTimes.Length; i++ )
						{
							if ( nextCollisionTimes[i] < Time.time )
							{
								nextCollisionTimes[i] = Time.time + 1f;
								
								collisionPivots[i].position = collInfo.contacts[0].point;
								collisionPivots[i].LookAt( collisionPivots[i].position + collInfo.contacts[0].normal );
								
								for (int j = 0; j < collisionEmitters[i].Length; j++)
									collisionEmitters[i][j].Emit();
								
								break;
							}
						}
						
						return;
					}
				}
		}
	}
}
