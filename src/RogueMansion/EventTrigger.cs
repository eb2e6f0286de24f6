using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

namespace RogueMansion {
    /// <summary>
    /// Trigger zones that when the Player is inside it, activate an Unity Event.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class EventTrigger : MonoBehaviour {
        [SerializeField] private bool active = true;
        /// <summary>
        /// Does the trigger be activate only one time.
        /// </summary>
        public bool OneTime = true;
        [Space]
        /// <summary>
        /// Set to true if trigger zone is moving.
        /// </summary>
        public bool MovingTrigger;

        BoxCollider Coll;
        Transform playerTransform;

        Vector3 leftFacePosition;
        Vector3 rightFacePosition;
        Vector3 frontFacePosition;
        Vector3 backFacePosition;
        Vector3 topFacePosition;
        Vector3 bottomFacePosition;

        bool launched;

        [Space, FormerlySerializedAs("Event"), SerializeField] UnityEvent OnEnter;
        [SerializeField] UnityEvent OnExit;
        [SerializeField] UnityEvent OnStay;

        bool prevPlayerOnTrigger;

        bool useOnEnter;
        int onEnterEvents;
        bool useOnExit;
        int onExitEvents;
        bool useOnStay;
        int onStayEvents;

        /// <summary>
        /// Returns True if the player is inside the Trigger Zone.
        /// </summary>
        [HideInInspector] public bool PlayerOnTrigger;

        /// <summary>
        /// Enable EventTrigger action when Player is inside zone.
        /// </summary>
        public bool Active { get { return active; } set { active = value; } }

        private void OnValidate() {
            // This fills Coll in the editor so the gizmo can draw before Awake has run.
            if (Coll == null)
                Coll = GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Adds a listener to OnEnter event.
        /// </summary>
        /// <param name="_event"></param>
        public void AddOnEnterEvent(UnityAction _event) {
            OnEnter.AddListener(_event);
            onEnterEvents++;
            CheckStateUse();
        }

        /// <summary>
        /// Adds a listener to OnExit event.
        /// </summary>
        /// <param name="_event"></param>
        public void AddOnExitEvent(UnityAction _event) {
            OnExit.AddListener(_event);
            onExitEvents++;
            CheckStateUse();
        }

        /// <summary>
        /// Adds a listener to OnStay event.
        /// </summary>
        /// <param name="_event"></param>
        public void AddOnStayEvent(UnityAction _event) {
            OnStay.AddListener(_event);
            onStayEvents++;
            CheckStateUse();
        }

        /// <summary>
        /// Removes all listeners from OnEnter event.
        /// </summary>
        public void RemoveAllOnEnterEvent(UnityAction _event) {
            OnEnter.RemoveAllListeners();
            onEnterEvents = 0;
            CheckStateUse();
        }

        /// <summary>
        /// Removes a listener from OnEnter event.
        /// </summary>
        /// <param name="_event"></param>
        public void RemoveOnEnterEvent(UnityAction _event) {
            OnEnter.RemoveListener(_event);
            onEnterEvents--;
            CheckStateUse();
        }

        /// <summary>
        /// Removes a listener from OnExit event.
        /// </summary>
        /// <param name="_event"></param>
        public void RemoveOnExitEvent(UnityAction _event) {
            OnExit.RemoveListener(_event);
            onExitEvents--;
            CheckStateUse();
        }

        /// <summary>
        /// Removes a listener from OnStay event.
        /// </summary>
        /// <param name="_event"></param>
        public void RemoveOnStayEvent(UnityAction _event) {
            OnStay.RemoveListener(_event);
            onStayEvents--;
            CheckStateUse();
        }

        /// <summary>
        /// Checks if OnEnter, OnExit or OnStay events are in use.
        /// </summary>
        void CheckStateUse() {
            // Persistent counts cover listeners set in the Inspector. Listeners added in code are
            // tracked by the counters, so an event counts as in use if either is non-zero.
            useOnEnter = (OnEnter != null && OnEnter.GetPersistentEventCount() > 0) || (onEnterEvents > 0);
            useOnExit = (OnExit != null && OnExit.GetPersistentEventCount() > 0) || (onExitEvents > 0);
            useOnStay = (OnStay != null && OnStay.GetPersistentEventCount() > 0) || (onStayEvents > 0);
        }

        void Awake() {
            Coll = GetComponent<BoxCollider>();

            gameObject.layer = 20;
            // The player transform is cached once, so the scene's player must already exist when
            // this Awake runs.
            playerTransform = MasterManager.Scene.Player.ThisTransform;

            Vector3 max = Coll.bounds.max;
            Vector3 min = Coll.bounds.min;
            Vector3 center = Coll.bounds.center;

            // Each face point is the center moved onto one face. For example, center (0,1,0) with
            // min (-2,0,-1) and max (2,2,1) gives left (-2,1,0) and top (0,2,0).
            leftFacePosition = center;
            leftFacePosition.x = min.x;
            rightFacePosition = center;
            rightFacePosition.x = max.x;
            bottomFacePosition = center;
            bottomFacePosition.y = min.y;
            topFacePosition = center;
            topFacePosition.y = max.y;
            backFacePosition = center;
            backFacePosition.z = min.z;
            frontFacePosition = center;
            frontFacePosition.z = max.z;

            // The face positions are cached here from the bounds. The collider stays enabled only
            // for moving triggers, which re-read their bounds on every check.
            Coll.enabled = MovingTrigger;
            Coll.isTrigger = true;

            CheckStateUse();
        }

        void UpdateTriggerPos() {
            if (MovingTrigger) {
                Vector3 max = Coll.bounds.max;
                Vector3 min = Coll.bounds.min;
                Vector3 center = Coll.bounds.center;

                leftFacePosition = center;
                leftFacePosition.x = min.x;
                rightFacePosition = center;
                rightFacePosition.x = max.x;
                bottomFacePosition = center;
                bottomFacePosition.y = min.y;
                topFacePosition = center;
                topFacePosition.y = max.y;
                backFacePosition = center;
                backFacePosition.z = min.z;
                frontFacePosition = center;
                frontFacePosition.z = max.z;
            }
        }

        /// <summary>
        /// Checks for Player inside trigger event. This let trigger activation even if it is disabled.
        /// </summary>
        /// <returns>True if Player is inside.</returns>
        public bool CheckForPlayer() {
            // This ignores Active but still returns false while the player is dead. It fires no
            // events and leaves the enter, exit and stay state untouched.
            return PlayerInsideTrigger(true);
        }

        bool PlayerInsideTrigger(bool _ignoreInactive = false) {
            if ((active == false && !_ignoreInactive) || MasterManager.Scene.Player.isDead)
                return false;

            UpdateTriggerPos();

            Vector3 playerPosi = playerTransform.position;
            // The comparisons are strict, so a player exactly on a face counts as outside. Each
            // face position supplies only its one axis coordinate.
            bool res1 = playerPosi.x > leftFacePosition.x;
            bool res2 = playerPosi.x < rightFacePosition.x;
            bool res3 = playerPosi.y < topFacePosition.y;
            bool res4 = playerPosi.y > bottomFacePosition.y;
            bool res5 = playerPosi.z < frontFacePosition.z;
            bool res6 = playerPosi.z > backFacePosition.z;
            bool fullfill = res1 && res2 && res3 && res4 && res5 && res6;
            return fullfill;
        }

        private void Update() {
            // Once launched is set, this trigger never checks again. Only OneTime sets it.
            if (launched) return;
            if (active) {
                PlayerOnTrigger = PlayerInsideTrigger();
                // Enter and exit are edges against the previous frame's result, while stay fires
                // on every frame inside, including the frame of entry. With OneTime, enter and
                // stay can both fire in that same frame, because launched is only checked at the
                // top.
                if (useOnEnter && prevPlayerOnTrigger == false && PlayerOnTrigger == true) {
                    ExecuteEvent(0);
                    if (OneTime) launched = true;
                }
                if (useOnExit && prevPlayerOnTrigger == true && PlayerOnTrigger == false) {
                    ExecuteEvent(1);
                    if (OneTime) launched = true;
                }
                if (useOnStay && PlayerOnTrigger == true) {
                    ExecuteEvent(2);
                    if (OneTime) launched = true;
                }
                // This is re-evaluated rather than copied from PlayerOnTrigger. When the player
                // dies it reads false, so the next exit edge happens while dead and ExecuteEvent
                // drops it.
                prevPlayerOnTrigger = PlayerInsideTrigger();
            }
        }

        /// <summary>
        /// 0 is enter, 1 is exit and 2 is stay.
        /// </summary>
        void ExecuteEvent(int _event) {
            if (MasterManager.Scene.Player.isDead)
                return;

            if (_event == 0) OnEnter?.Invoke();
            if (_event == 1) OnExit?.Invoke();
            if (_event == 2) OnStay?.Invoke();
        }

        private void OnDrawGizmosSelected() {
            Gizmos.color = Color.yellow;
            // The box is drawn 0.25 smaller on each axis so it shows inside the collider outline.
            Gizmos.DrawWireCube(Coll.bounds.center, Coll.bounds.size - Vector3.one * .25f);
        }
    }
}
