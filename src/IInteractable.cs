/*
 * Contract for interactable objects: an activity flag, an interaction callback, type and
 * visibility, look-at and lock points, distance and indicator settings, plus an optional parent
 * controller.
 */
using UnityEngine;
using UnityEngine.Events;


public interface IInteractable {

		bool Active { get ; }

		void OnInteract ();

		MasterManager.InteractionType InteractableType { get; }

	Component InteractableComponent { get; }

	    GameObject Go();
   
		Transform Trf();

        Transform LookAtPoint ();


        Sprite InteractionIcon ();

        bool LookAt { get; }

		float IndicatorYOffset { get; }

		float MinInteractableDistance { get; }

		MasterManager.InteractionVisibility InteractionVisibility { get; }

		/// <summary>
		/// NeedLockpick, Damaged and OnRangeExecuted are the only settable members, so callers may
		/// change them at run time.
		/// </summary>
		bool NeedLockpick { get; set; }

		Transform LockPoint { get; }

		bool Door { get; }
		
		InteractionsController ParentController ();

		bool UsingParentController { get; }

		bool Damaged { get; set; }

		bool OnRangeExecuted { get; set; }

	UnityAction OnRange { get; }

}
