using UnityEngine;
using UnityEngine.Events;
using MireZo;

namespace MireZo
{
		// THIS SCRIPT HANDLES THE MOVEMENT OF THE PLAYER

		[RequireComponent (typeof (CapsuleCollider))]
		public class SimpleCharacterController : MonoBehaviour
		{
				/// <summary>
				/// Starts as up, so movement stays flat until the first ground hit.
				/// </summary>
				Vector3 surfaceNormal = Vector3.up;
				//The Surface Normal of the floor the player is standing on
				Vector3 liftPoint = new Vector3 (0, 1.2f, 0);
				//Sets the point at which the ground spherecast will begin
				Vector3 groundCheckPoint = new Vector3 (0, -.87f, 0);
				//Sets the point at which the groundcheck spherecheck will start
				public LayerMask CollisionLayers; //The layers that the player test against to see what it can and cannot stand on
				private CapsuleCollider capsuleCollider;
				//The capsule collider used by the player
				private Transform thisTransform;
				//This objects transform
				private Vector3 velocity;
				//Temporary velocity of the player
				Vector3 position;


				/// <summary>
				/// Sized to 16 in Awake. Overlaps beyond that count are not pushed out.
				/// </summary>
				Collider[] _overlaps;
				public Vector3 Velocity {
						get { return velocity; }
				}


				void Gravity ()
				{
						//Apply gravity if we're not grounded 
						if (!grounded) {
								// Gravity builds only while airborne, and Move overwrites it with
								// the next call.
								velocity.y -= MasterManager.Gravity * Time.deltaTime;
						}
				}

				void GroundChecking ()
				{
						// We use a spherecast instead of a raycast for groundchecking.  This means that the player will smoothly move down slopes and stairs without jumping up and down a bunch.
						Ray ray = new Ray (transform.TransformPoint (liftPoint), Vector3.down);
						RaycastHit tempHit = new RaycastHit ();
						// A sphere of radius 0.17 is cast from 1.2 above the pivot, down to 20
						// units.
						if (Physics.SphereCast (ray, 0.17f, out tempHit, 20, (int)CollisionLayers)) {

								

								GroundConfirm (tempHit);
								
						} else {
								grounded = false;
						}
				}


				bool grounded;
				//Wether we are touching the ground or not
				RaycastHit groundHit;
				//The hit position of the ray that we used to hit the ground



				void GroundConfirm (RaycastHit tempHit)
				{
						//Simply confirms that the hit is indeed ground
						Collider[] otherCol = new Collider[3];
						// The buffer holds at most 3 colliders, so further overlaps are ignored.
						int tOverLaps = Physics.OverlapSphereNonAlloc (transform.TransformPoint (groundCheckPoint), 0.55f, otherCol, CollisionLayers);
						grounded = false;
						for (int i = 0; i < tOverLaps; i++) {
								// A cast hit counts as ground only if the same collider also lies
								// inside the check sphere.
								if (otherCol [i].transform == tempHit.transform) {
										groundHit = tempHit;
										grounded = true;
										//We compare the transform to be sure that groundHit is the main ground and not an extension of a platform
										transform.position = new Vector3 (transform.position.x, groundHit.point.y + (capsuleCollider.height / 2f), transform.position.z);
										//Correct to position to be on top of the ground
										surfaceNormal = groundHit.normal;
										//Get the Surface Normal
										
										break;
								}
						}

						//This block is all to confirm that we are in fact grounded and that groundHit is in fact ground, sometimes it will conisder the outermost edge of a platform the main ground
						if (tOverLaps <= 1 && tempHit.distance <= 3.1f && otherCol [0] != null) {
								RaycastHit groundCase4Check;
								// When the straight-down ray meets a different collider than the
								// only overlap, the hit was a platform edge, so we are not
								// grounded.
								if (Physics.Raycast (new Ray (transform.TransformPoint (liftPoint), Vector3.down), out groundCase4Check, 3.1f, (int)CollisionLayers)) {
										if (groundCase4Check.transform != otherCol [0].transform) {
												grounded = false;
										}
								}
						}
				}

				void Awake ()
				{
						capsuleCollider = GetComponent<CapsuleCollider> ();
			  
						//We have to make sure we have a capsule collider
			  
						thisTransform = transform;
						_overlaps = new Collider[16];
				}

				public void Move (Vector3 _motion)
				{
						// Replaces the whole velocity, including any fall speed built up by
						// Gravity.
						velocity = _motion;
				}

				void Update ()
				{
						// Order matters. Gravity comes first, then the move, then the ground check
						// snaps onto the surface the move reached.
						Gravity ();
			  
						transform.position += (GetDirectionTangentToSurface (velocity, surfaceNormal) * new Vector3 (velocity.x, 0f, velocity.z).magnitude + Vector3.up * velocity.y) * Time.deltaTime;

						GroundChecking ();
				}

				public Vector3 GetDirectionTangentToSurface (Vector3 direction, Vector3 surfaceNormal)
				//This function make sure all our directional input always faces along the surface of whatever object the player is standing on.  This way going up stairs or hills is much smoother
				{
						// For example, direction (0,0,1) on flat ground gives right (-1,0,0), and
						// the result is (0,0,1).
						Vector3 directionRight = Vector3.Cross (direction, Vector3.up);
						// The result is unit length or zero. A zero or purely vertical direction
						// gives zero.
						return Vector3.Cross (surfaceNormal, directionRight).normalized;
				}

				void LateUpdate ()
				{
						Vector3 worldCenter = transform.TransformPoint (capsuleCollider.center);
						
						// Triggers are ignored, so they never push the player.
						int numColliders = Physics.OverlapCapsuleNonAlloc (worldCenter + Vector3.up * (capsuleCollider.height * 0.5f), worldCenter + Vector3.down * (capsuleCollider.height * 0.5f), capsuleCollider.radius, _overlaps, CollisionLayers, QueryTriggerInteraction.Ignore);

						for (int i = 0; i < numColliders; i++) {
								Vector3 direction;
								float distance;
								bool penetrated = Physics.ComputePenetration (capsuleCollider, thisTransform.position, thisTransform.rotation, _overlaps [i], _overlaps [i].transform.position, _overlaps [i].transform.rotation, out direction, out distance);
								if (penetrated) {
										// The player is pushed out along the separation direction
										// by the penetration depth.
										Vector3 Correction = direction * distance;

										// The velocity part along the push-out axis is removed so
										// the next frame does not drive back in.
										Vector3 velocityProject = Vector3.Project (velocity, -direction);
										thisTransform.position = thisTransform.position + Correction;
										velocity -= velocityProject;
								
								}
						}
				}


		}


}
