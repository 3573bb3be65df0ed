/*
 * Logs a message when the module starts and closes, and every hundredth update, using one static
 * call counter that persists across updates.
 */
using UnityEngine;

namespace ScriptBase
{
    /// <summary>
    /// A script module's entry points, called by TwScript.
    /// </summary>
    public static class MainClass
    {
        private static int s_Frames;

        public static void Initialization()
        {
            Debug.Log("ScriptBase: Initialization");
        }

        public static void Update()
        {
            // The counter is tested before it increments, so calls 1, 101, 201 log and print
            // frames 1, 101, 201.
            if (s_Frames++ % 100 == 0)
            {
                Debug.Log("ScriptBase: Update, frame " + s_Frames);
            }
        }

        public static void Close()
        {
            Debug.Log("ScriptBase: Close");
        }
    }
}
