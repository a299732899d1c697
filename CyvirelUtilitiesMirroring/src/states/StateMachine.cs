/*
 * Runs one state at a time: TransitionToState calls the current state's exit hook, links the new
 * state to this machine, makes it current and calls its enter hook.
 */
using System;
using Cyvirel.Utilities.Common.networking;

namespace Cyvirel.Utilities.Mirroring.states {
    public abstract class StateMachine {
        public abstract void HandleMessage(String message);

        public State CurrentState { get; private set; }
        
        public void TransitionToState(State newState) {
            if (CurrentState != null) {
                CurrentState.OnExitState();
            }
            
            newState.SetParent(this);
            
            // CurrentState is assigned before OnEnterState, so a nested TransitionToState made
            // from an enter hook exits the new state, not the old one.
            CurrentState = newState;
            CurrentState.OnEnterState();
        }
    }
}
