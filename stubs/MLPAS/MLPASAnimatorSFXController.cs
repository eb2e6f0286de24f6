// Stand-in for MLPAS (MireZo.MLPASAnimatorSFXController): animation events call custom methods registered by name.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MireZo
{
    [Serializable]
    public class MLPASACustomParameters
    {
        public int IntParameter;
        public float FloatParameter;
        public bool BoolParameter;
        public string StringParameter;
    }

    public class MLPASACustomPlayMethodParameters
    {
        public MLPASACustomParameters CustomParameters = new MLPASACustomParameters();
        public Animator Animator;
        public AnimationEvent AnimationEvent;
    }

    // Put on an AnimationEvent's objectReferenceParameter to give an event all four values at once.
    public class MLPASCustomParametersAsset : ScriptableObject
    {
        public MLPASACustomParameters Parameters = new MLPASACustomParameters();
    }

    public class MLPASAnimatorSFXController : MonoBehaviour
    {
        // Optional: the Animator whose events this controller takes; unset = the nearest Animator in the hierarchy.
        public Animator TargetAnimator;

        static readonly ConditionalWeakTable<MLPASAnimatorSFXController, Dictionary<string, Action<MLPASACustomPlayMethodParameters>>> methods =
            new ConditionalWeakTable<MLPASAnimatorSFXController, Dictionary<string, Action<MLPASACustomPlayMethodParameters>>>();

        Dictionary<string, Action<MLPASACustomPlayMethodParameters>> Methods => methods.GetValue(this, _ => new Dictionary<string, Action<MLPASACustomPlayMethodParameters>>());

        public void RegisterCustomMethod(Action<MLPASACustomPlayMethodParameters> method)
        {
            if (method == null) return;
            Methods[method.Method.Name] = method;
        }

        void OnEnable()
        {
            Animator.AnimatorEventFired -= OnAnimatorEvent;
            Animator.AnimatorEventFired += OnAnimatorEvent;
        }

        void OnDisable() => Animator.AnimatorEventFired -= OnAnimatorEvent;

        void OnDestroy() => OnDisable();

        bool Handles(Animator animator)
        {
            if (TargetAnimator != null) return animator == TargetAnimator;
            if (animator.gameObject == gameObject) return true;
            var nearest = animator.GetComponent<MLPASAnimatorSFXController>();
            if (nearest == null) nearest = animator.GetComponentInParent<MLPASAnimatorSFXController>();
            if (nearest == null) nearest = animator.GetComponentInChildren<MLPASAnimatorSFXController>();
            return nearest == this;
        }

        void OnAnimatorEvent(Animator animator, AnimationEvent evt)
        {
            if (this == null || animator == null || evt == null || string.IsNullOrEmpty(evt.functionName)) return;
            if (!methods.TryGetValue(this, out var table) || !table.TryGetValue(evt.functionName, out var method)) return;
            if (!Handles(animator)) return;
            method(Build(animator, evt));
        }

        static MLPASACustomPlayMethodParameters Build(Animator animator, AnimationEvent evt)
        {
            var p = new MLPASACustomPlayMethodParameters { Animator = animator, AnimationEvent = evt };
            var asset = evt.objectReferenceParameter as MLPASCustomParametersAsset;
            if (asset != null && asset.Parameters != null)
            {
                var s = asset.Parameters;
                p.CustomParameters = new MLPASACustomParameters { IntParameter = s.IntParameter, FloatParameter = s.FloatParameter, BoolParameter = s.BoolParameter, StringParameter = s.StringParameter };
            }
            else
            {
                p.CustomParameters.IntParameter = evt.intParameter;
                p.CustomParameters.FloatParameter = evt.floatParameter;
                p.CustomParameters.StringParameter = evt.stringParameter;
                p.CustomParameters.BoolParameter = evt.intParameter != 0;
            }
            return p;
        }
    }
}
