/*
 * Wraps a callback-style IAsyncCall in an awaitable task whose result is the value the callback
 * passes, or null when no callback arrives within timeout seconds (default 30).
 */
using System;
using System.Threading.Tasks;

namespace Cyvirel.Utilities.Common.tasks {
    public class TaskUtils {
        public TaskUtils() { }

        public async Task<object> ToTask(IAsyncCall call, int timeout = 30) {
            var tcs = new TaskCompletionSource<object>();
            call.Complete(result => tcs.SetResult(result));
            var task = tcs.Task;
            await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(timeout)));
            return task.IsCompleted ? task.Result : null;
        }
    }
}
