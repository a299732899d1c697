/*
 * Passes an error to a callback: on entry it calls the callback given at construction with the
 * current ErrorMessage, unless the callback is null.
 */
using System;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Mirroring.states {
    public class ErrorState : State {

        private Action<string> _errorCallback;

        /// <summary>
        /// Read on entry, so it must be set before transitioning into this state; it stays null if
        /// never set.
        /// </summary>
        public string ErrorMessage;

        public ErrorState(Action<String> errorCallback) : base() {
            _errorCallback = errorCallback;
        }

        public override void OnEnterState() {
            if (_errorCallback != null) {
                _errorCallback(ErrorMessage);
            }
        }

        public override void OnExitState() {
        }
    }
}
