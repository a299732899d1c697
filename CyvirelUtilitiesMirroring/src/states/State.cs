/*
 * Base for every lifecycle state: each state has enter and exit hooks, and SendMessage forwards
 * text to the parent machine set by SetParent.
 */
using System;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Mirroring.states {
    public abstract class State {
        private StateMachine _parent;

        public abstract void OnEnterState();

        public abstract void OnExitState();

        public void SetParent(StateMachine parent) {
            _parent = parent;
        }

        /// <summary>
        /// The parent must already be set; TransitionToState does this before calling OnEnterState.
        /// </summary>
        protected void SendMessage(String message) {
            _parent.HandleMessage(message);
        }
    }
}
