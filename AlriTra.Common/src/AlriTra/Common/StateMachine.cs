using System;
using System.Collections.Generic;

namespace AlriTra.Common
{
    /// <summary>
    /// Raised by a StateMachine when it moves from oldState to newState.
    /// </summary>
    public delegate void MachineEvent<S, E, Owner>(StateMachine<S, E, Owner> source, S oldState, S newState);

    /// <summary>
    /// Called on entering a state (and as a transition's action) with the state left and the state entered.
    /// </summary>
    public delegate void StateHandler<S, E, Owner>(StateMachine<S, E, Owner> source, S oldState, S newState);

    /// <summary>
    /// A table-driven state machine: transitions are (from state, event) -> to state, with an optional
    /// action. Process runs synchronously on the caller's thread; an event raised from inside an entry
    /// handler is processed at once, so the machine is already in its new state when Process returns.
    /// An event with no transition from the current state is dropped. A transition back to the same
    /// state runs the state's entry handler again.
    /// </summary>
    public class StateMachine<S, E, Owner>
    {
        private struct Transition
        {
            public S To;
            public StateHandler<S, E, Owner> Action;
        }

        private readonly Dictionary<S, Dictionary<E, Transition>> mTransitions = new Dictionary<S, Dictionary<E, Transition>>();
        private readonly Dictionary<S, StateHandler<S, E, Owner>> mEntryHandlers = new Dictionary<S, StateHandler<S, E, Owner>>();
        private readonly object mLock = new object();

        public StateMachine(S initialState, Owner owner)
        {
            CurrentState = initialState;
            mOwner = owner;
            PostRedundantStateEvents = true;
        }

        /// <summary>
        /// The object the machine works for.
        /// </summary>
        private readonly Owner mOwner;

        public S CurrentState { get; private set; }

        /// <summary>
        /// When true, StateChange is raised for a transition back into the same state too; when false
        /// only for real changes of state.
        /// </summary>
        public bool PostRedundantStateEvents { get; set; }

        public event MachineEvent<S, E, Owner> StateChange;

        public void SetStateEntryHandler(S state, StateHandler<S, E, Owner> handler)
        {
            mEntryHandlers[state] = handler;
        }

        public void AddTransition(S from, S to, E trigger)
        {
            AddTransition(from, to, trigger, null);
        }

        public void AddTransition(S from, S to, E trigger, StateHandler<S, E, Owner> action)
        {
            Dictionary<E, Transition> fromState;
            if (!mTransitions.TryGetValue(from, out fromState))
            {
                fromState = new Dictionary<E, Transition>();
                mTransitions[from] = fromState;
            }
            fromState[trigger] = new Transition { To = to, Action = action };
        }

        /// <summary>
        /// Applies trigger to the current state. Returns false when the current state has no
        /// transition for it (the event is dropped).
        /// </summary>
        public bool Process(E trigger)
        {
            lock (mLock)
            {
                Dictionary<E, Transition> fromState;
                Transition transition;
                if (!mTransitions.TryGetValue(CurrentState, out fromState) || !fromState.TryGetValue(trigger, out transition))
                {
                    return false;
                }

                S oldState = CurrentState;
                S newState = transition.To;
                CurrentState = newState;

                if (StateChange != null && (PostRedundantStateEvents || !EqualityComparer<S>.Default.Equals(oldState, newState)))
                {
                    StateChange(this, oldState, newState);
                }

                if (transition.Action != null)
                {
                    transition.Action(this, oldState, newState);
                }

                StateHandler<S, E, Owner> entry;
                if (mEntryHandlers.TryGetValue(newState, out entry) && entry != null)
                {
                    entry(this, oldState, newState);
                }
                return true;
            }
        }
    }
}
