/*
 * Runs the user-data load and save on ManagedThread workers and reports whether each has
 * completed. Load and Save each create a thread and queue one ThreadTask that pairs a CallBacks
 * method with a completion callback. That callback raises the finished flag and calls Kill on the
 * thread that ran the work. KillAll stops whichever of the two threads has been created.
 */
using System.Threading;
using Maximinus.Threading;

namespace Missile_Escape___x86
{
    class BackgroundLaunch
    {
        static bool loadFinished = false;
        /// <summary>
        /// Starts true so the first Save call is accepted. Save clears it and callbackSaveFinished
        /// sets it again, so a Save requested while another is still running is dropped, not
        /// queued.
        /// </summary>
        static bool saveFinished = true;

        static ManagedThread threadLoad;
        static ManagedThread threadSave;

        public static bool LoadFinished
        {
            get { return loadFinished; }
        }

        public static void callbackLoadFinished(int id)
        {
            loadFinished = true;
            threadLoad.Kill();
        }

        public static void Load(CallBacks callbacks)
        {
            threadLoad = new ManagedThread(5, ThreadPriority.Normal);

            threadLoad.AddTask(
                new ThreadTask(callbacks.LoadUserData, callbackLoadFinished));
        }

        public static bool SaveFinished
        {
            get { return saveFinished; }
        }

        public static void callbackSaveFinished(int id)
        {
            saveFinished = true;
            threadSave.Kill();
        }

        public static void Save(CallBacks callbacks)
        {
            if (saveFinished)
            {
                saveFinished = false;

                threadSave = new ManagedThread(4, ThreadPriority.Normal);

                threadSave.AddTask(
                    new ThreadTask(callbacks.SaveUserData, callbackSaveFinished));
            }
        }

        public static void KillAll()
        {
            if (threadLoad != null)
            {
                threadLoad.KillImmediately();
            }

            if (threadSave != null)
            {
                threadSave.KillImmediately();
            }
        }
    }
}
