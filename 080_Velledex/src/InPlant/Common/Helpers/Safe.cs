/*
 * Overloads that await an async delegate and swallow any exception it raises, optionally handing
 * control, or the exception itself, to a catch callback and then running a finally callback.
 * Because tryTask is invoked inside the try, an exception thrown before it returns a task is
 * swallowed too.
 */
using System;
using System.Threading.Tasks;

namespace Velledex.InPlant.Common.Helpers
{
    public static class Safe
    {
        public static async Task Method(Func<Task> tryTask)
        {
            try
            {
                await tryTask();
            }
            catch (Exception) { }
        }

        public static async Task Method(Func<Task> tryTask, Action catchAction)
        {
            try
            {
                await tryTask();
            }
            catch (Exception)
            {
                catchAction();
            }
        }

        public static async Task Method(Func<Task> tryTask, Action<Exception> catchAction)
        {
            try
            {
                await tryTask();
            }
            catch (Exception exc)
            {
                // Exceptions thrown by catchAction are not caught and propagate to the awaiting
                // caller.
                catchAction(exc);
            }
        }

        public static async Task Method(Func<Task> tryTask, Action catchAction, Action finallyAction)
        {
            try
            {
                await tryTask();
            }
            catch (Exception)
            {
                catchAction();
            }
            finally
            {
                // Runs after tryTask succeeds or after catchAction, even if catchAction throws.
                finallyAction();
            }
        }

        public static async Task Method(Func<Task> tryTask, Action<Exception> catchAction, Action finallyAction)
        {
            try
            {
                await tryTask();
            }
            catch (Exception exc)
            {
                catchAction(exc);
            }
            finally
            {
                finallyAction();
            }
        }
    }
}
