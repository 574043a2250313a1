using System;
using System.IO;
using System.Threading;

namespace Common.Client.Helpers
{
    public static class ConcurrencyHelper
    {
        /// <summary>
        /// Runs the action while holding a system-wide named mutex derived from the full path, so
        /// processes sharing the file take turns. The file and its folder need not exist yet.
        /// </summary>
        public static void ExecuteWithFileLocked(string path, Action action)
        {
            string name = "Global\\" + SecretHelper.ComputeSha256Hash(System.Text.Encoding.UTF8.GetBytes(Path.GetFullPath(path)));
            using (var mutex = new Mutex(false, name))
            {
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // The previous holder ended without releasing it; the mutex is now ours.
                }

                try
                {
                    action();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
