/*
 * Quits the application only when the process was started with "-executeMethod" on its command
 * line. The check runs once, when the class is first used, and logs the full command line.
 */
using System;

using UnityEngine;



namespace TalreLin.Algebra.Utilities
{

	public static class QuitBatchModeUtility
	{
        private static bool shouldExit = IsRunningInBatchMode();

#region Interface

        public static bool IsRunningInBatchMode()
        {
            Debug.Log( "CommandLine: " + Environment.CommandLine );

            return ( Environment.CommandLine.Contains( "-executeMethod" ) );
        }

        public static void quit(int ExitCode = 0)
        {
			if (shouldExit)
			{
                Debug.Log("Application.Quit");
                Application.Quit();
            }
        }
#endregion
    }
}
