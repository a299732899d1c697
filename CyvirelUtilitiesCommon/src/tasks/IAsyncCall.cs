/*
 * A callback-style call: Complete starts it and hands its result to the callback once it is done.
 * TaskUtils.ToTask wraps one in a task.
 */
using System;

namespace Cyvirel.Utilities.Common.tasks {
    public interface IAsyncCall {
        void Complete(Action<object> callback);
    }
}
