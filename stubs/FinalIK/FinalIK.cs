// Stand-in for Final IK (RootMotion.FinalIK): IK components whose solvers only hold targets and weights.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// The IK components only store targets and weights, clamped to 0–1, and never move bones.
    /// SetEffectorWeights adds an effector for any part that is missing.
    /// </summary>
    public enum FullBodyBipedEffector { Body, LeftHand, RightHand, LeftFoot, RightFoot }

    [Serializable]
    public class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight = 1f;
        public void SetIKPositionWeight(float weight) => IKPositionWeight = Mathf.Clamp01(weight);
    }

    [Serializable]
    public class IKSolverLookAt : IKSolver
    {
        public Transform target;
        public void SetLookAtWeight(float weight) => SetIKPositionWeight(weight);
    }

    [Serializable]
    public class IKSolverAim : IKSolver
    {
        public Transform transform;
    }

    [Serializable]
    public class IKSolverFullBodyBiped : IKSolver
    {
        [Serializable]
        public class Effector
        {
            public FullBodyBipedEffector Part;
            public float positionWeight, rotationWeight;
        }

        public Effector[] effectors = new Effector[0];

        Effector GetEffector(FullBodyBipedEffector part)
        {
            for (int i = 0; i < effectors.Length; i++) if (effectors[i] != null && effectors[i].Part == part) return effectors[i];
            var e = new Effector { Part = part };
            Array.Resize(ref effectors, effectors.Length + 1);
            effectors[effectors.Length - 1] = e;
            return e;
        }

        public void SetEffectorWeights(FullBodyBipedEffector part, float positionWeight, float rotationWeight)
        {
            var e = GetEffector(part);
            e.positionWeight = Mathf.Clamp01(positionWeight);
            e.rotationWeight = Mathf.Clamp01(rotationWeight);
        }
    }

    public class LookAtIK : MonoBehaviour { public IKSolverLookAt solver = new IKSolverLookAt(); }
    public class AimIK : MonoBehaviour { public IKSolverAim solver = new IKSolverAim(); }
    public class FullBodyBipedIK : MonoBehaviour { public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped(); }
}
