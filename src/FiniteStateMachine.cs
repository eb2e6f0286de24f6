/*
 * Runs a simple state machine whose states are keyed by Animator.StringToHash of their names.
 * States are registered with AddState and transitions with SetTransition. Awake enters the entry
 * state, so the entry hash and the states must be in place by then or an error is logged. Each
 * Update calls Stay on the current state and then tests every transition in insertion order,
 * switching whenever all of a transition's conditions match. SetNextState schedules a delayed
 * switch that FixedUpdate counts down.
 */
using System.Collections.Generic;
using UnityEngine;

public class FiniteStateMachine : MonoBehaviour
{
    //delegate
    public delegate bool ConditionBool();

    //struct
    public struct Condition
    {
        public ConditionBool condition;
        /// <summary>
        /// The transition needs condition() to return this value: true means the condition must
        /// hold, false means it must not.
        /// </summary>
        public bool check;

        public Condition(ConditionBool _condition, bool _check)
        {
            condition = _condition;
            check = _check;
        }
    }

    //abstract
    [System.Serializable]
    public abstract class State
    {
        public MonoBehaviour ThisBehaviour;
        public FiniteStateMachine ThisStateMachine;

        //for optimization
        public int Hash;

        /// <summary>
        /// Its hash becomes the dictionary key, so names must be unique within one machine.
        /// </summary>
        public abstract string StateName { get; }

        public abstract void Init();
        public abstract void Enter();
        public abstract void Stay();
        public abstract void Exit();
    }

    [System.Serializable]
    public class Transition
    {
        public State from;
        public Condition[] conditions;
        public State to;
        public bool anyState;

        public Transition(State _from, State _to, params Condition[] _conditions)
        {
            from = _from;
            conditions = _conditions;
            to = _to;

            // A null source means the transition is tested from any current state.
            anyState = _from == null;
        }
    }

    //References
    private List<Transition> transitions = new List<Transition>();

    public Dictionary<int, State> States = new Dictionary<int, State>();

    //variables
    private bool hasTransitions;

    private string entryState;
    /// <summary>
    /// Hash used by Awake; set through EntryState or EntryStateHash.
    /// </summary>
    private int entryStateHash;

    public State NextState
    {
        get
        {
            return nextState;
        }
    }

    public State CurrentState
    {
        get
        {
            return currentState;
        }
    }

    public State PreviousState
    {
        get
        {
            return previousState;
        }
    }

    public bool WaitingForNextState
    {
        get
        {
            return waitingForNextState;
        }
    }

    public string EntryState
    {
        get
        {
            return entryState;
        }

        set
        {
            entryState = value;
            // Hashing the same way AddState keys states lets the name find the same state.
            entryStateHash = Animator.StringToHash(value);
        }
    }

    public int EntryStateHash
    {
        set
        {
            entryStateHash = value;
        }
    }

    public bool HasCurrentState
    {
        get
        {
            return hasCurrentState;
        }
    }

    public bool HasPreviousState
    {
        get
        {
            return hasPreviousState;
        }
    }

    //states
    private State nextState; //set a state to be reached after some time (like a timer frame)
    private State currentState; //state currently active, conteins all references
    private State previousState; //state before the current, conteins all references

    private float nextStateTimer;
    private bool waitingForNextState;

    private bool hasCurrentState;
    private bool hasPreviousState;

    private void Awake()
    {
        SetCurrentState(entryStateHash);
    }

    //INIT
    public void SetTransition(int _fromState, int _toState, params Condition[] _conditions)
    {
        // Transitions with no conditions or an unknown target are dropped silently; an unknown
        // source turns the transition into an any-state one.
        if (States.ContainsKey(_toState) && _conditions.Length > 0)
        {
            transitions.Add(new Transition(States.ContainsKey(_fromState) ? States[_fromState] : null, States[_toState], _conditions));
            hasTransitions = true;
        }
    }

    public State AddState(State _state, MonoBehaviour _fsmContainer)
    {
        // Init runs before ThisStateMachine is assigned, so a state's Init cannot use it.
        _state.Hash = Animator.StringToHash(_state.StateName);
        _state.ThisBehaviour = _fsmContainer;
        _state.Init();
        _state.ThisStateMachine = this;

        // Dictionary.Add throws if two states share a name hash.
        States.Add(_state.Hash, _state);

        return _state;
    }

    public void SetCurrentState(int _newState)
    {
        if (States.ContainsKey(_newState))
        {
            // Exit runs on the old state before it is stored as previous and before the new
            // state's Enter runs; passing the current state exits and re-enters it.
            if(hasCurrentState)
            {
                CurrentState.Exit();
                previousState = CurrentState;
                hasPreviousState = true;
            }

            currentState = States[_newState];

            currentState.Enter();

            hasCurrentState = true;
        }
        else
        {
            // An unknown hash leaves no active state, so Update stops calling Stay, though the old
            // object stays in currentState.
            Debug.LogError(gameObject.name + " FSM: Current State does not exists");
            hasCurrentState = false;
        }
    }

    public void SetNextState(int _nextState, float _time)
    {
        if (States.ContainsKey(_nextState))
        {
            if (_time > 0f) //if > 0 wait for the next state
            {
                nextState = States[_nextState];
                nextStateTimer = _time;
                // Only one pending state is held; a new call replaces the previous target and
                // timer.
                waitingForNextState = true;
            }
            else //if <= 0 change state instantly
            {
                waitingForNextState = false;
                SetCurrentState(_nextState);
            }
        }
        else
        {
            Debug.LogError(gameObject.name + " FSM: Next State does not exists");

            // Any pending switch is cancelled as well.
            StopNextState();
        }
    }

    public void SetCurrentState(string _newState)
    {
        SetCurrentState(Animator.StringToHash(_newState));
    }

    public void SetNextState(string _nextState, float _time)
    {
        SetNextState(Animator.StringToHash(_nextState), _time);
    }

    public void StopNextState()
    {
        waitingForNextState = false;
        nextState = null;
        nextStateTimer = 0f;
    }

    //GENERAL
    private void Update()
    {
        //STAY
        if (hasCurrentState)
        {
            CurrentState.Stay();
        }

        //TRANSITIONS - ONLY IF STATE CAN CHANGE
        if (hasTransitions)
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                Transition thisTransition = transitions[i];

                // Any-state transitions always qualify; the others qualify only when the current
                // state is their source.
                if (thisTransition.anyState || !thisTransition.anyState && CurrentState == thisTransition.from) //is the from any or the current state?
                {
                    if (hasCurrentState && currentState == thisTransition.to) //to not change state all the time, skip for same state
                    {
                        continue;
                    }

                    bool allConditions = true; //if this is true change state

                    // All conditions must match; for example (isDead, true) and (isStunned, false)
                    // fire only when isDead returns true and isStunned returns false.
                    for (int c = 0; c < thisTransition.conditions.Length; c++)
                    {
                        if ((thisTransition.conditions[c].check && !thisTransition.conditions[c].condition()) || (!thisTransition.conditions[c].check && thisTransition.conditions[c].condition()))
                        {
                            allConditions = false;
                            break;
                        }
                    }

                    if (allConditions)
                    {
                        // The loop continues after a switch, so later transitions compare against
                        // the new state and several switches can happen in one frame.
                        SetCurrentState(thisTransition.to.Hash);
                    }
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step; for example 0.05 with a 0.02 step
        // goes 0.03, 0.01, -0.01, and the next tick switches.
        if (nextStateTimer > 0f)
        {
            nextStateTimer -= Time.deltaTime;
            return;
        }

        if (waitingForNextState)
        {
            // SetCurrentState leaves the pending fields untouched, so StopNextState clears them
            // after the switch.
            SetCurrentState(NextState.Hash);
            StopNextState();
        }

        nextStateTimer = 0f;
    }
}
