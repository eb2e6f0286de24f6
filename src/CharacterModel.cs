/*
 * Holds references to a character's animator, IK solvers, bones and attach points for other code
 * to read. Each LateUpdate records both feet's world positions after animation has posed them, so
 * later readers get this frame's final foot positions.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class CharacterModel : MonoBehaviour{

	[HideInInspector] public PlayerBehaviour Behaviour;

	public Animator PlayerAnimator;

	public Transform Trf;
	
	[Space] public Transform HeadTrf;

	public FullBodyBipedIK FullBodyIK;

	public LookAtIK LookAtIK;

	public AimIK AimIK;

	public MireZo.MLPASAnimatorSFXController MLPASAnimatorSfxController;

	public PlayerAnimationsEvents PlayerAnimationsEvents;

	[Space] public Renderer Mesh;

	[Space] public Transform AimIKPoint;

	public Transform[] WeaponPositions;

	[Space] public Transform Hip;

	public Transform LeftFoot;

	public Transform RightFoot;

	[Space] public Transform RemoverBitePoint;

	[Space] public GameObject LightShine;

	public Vector3 LeftFootLastPosition;

	public Vector3 RightFootLastPosition;

	void LateUpdate(){
		LeftFootLastPosition = LeftFoot.position;
		RightFootLastPosition = RightFoot.position;
	}
}
