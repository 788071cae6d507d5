/*
 * Reports achievement progress to Google Play Games and opens the achievements screen, choosing
 * achievement IDs by index from the arrays on ScriptInterface. Each method does nothing when
 * CustomAuthentication says the player is not signed in. Report results arrive later in a callback
 * that writes a line to the debug display. The single instance is made on the first read of
 * Access, which also logs that it was created.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

#region Class: CustomAchievement
public class CustomAchievement
{
    private ScriptInterface scriptInterface;
    
    private CustomAchievement()
    {
        scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
        UpdateDebugMessage("Custom Play Games initialized...");
    }
    
    private static CustomAchievement access = null;
    // STATIC PROPERTIES
    public static CustomAchievement Access
    {
        get
        {
            if (access == null)
            {
                access = new CustomAchievement();
            }
            return access;
        }
    }
	
	private void UpdateDebugMessage(string newMessage)
    {
        scriptInterface.UpdateDebugMessage(newMessage);
    }
    /// <summary>
    /// index must be a valid position in unlockableAchievementsIds. Reporting 100 percent through
    /// Social unlocks the achievement in one step.
    /// </summary>
    public void UnlockAchievement(int index)
    {
        if (CustomAuthentication.Access.IsAuthenticated)
        {
            Social.ReportProgress(scriptInterface.unlockableAchievementsIds[index], 100.0f, (bool success) => {
				if (success){
					UpdateDebugMessage("You successfully report a regular achievement!");
				}else{
					UpdateDebugMessage("Failed in reporting a regular achievement");
				}
            });
        }
    }
    /// <summary>
    /// Adds one step to the incremental achievement at index in incrementalAchievementsIds, so an
    /// achievement needing 5 steps unlocks on the fifth successful call.
    /// </summary>
    public void IncrementAchievement(int index)
    {
        if (CustomAuthentication.Access.IsAuthenticated)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(scriptInterface.incrementalAchievementsIds[index], 1, (bool success) => {
                if (success)
                {
                    UpdateDebugMessage("You successfully report a incremental achievement!");
                }
                else
                {
                    UpdateDebugMessage("Failed in reporting a incremental achievement");
                }
            });
        }
    }
    /// <summary>
    /// Reports 100 percent progress on the unlockable achievement at index, which has the same
    /// effect as UnlockAchievement but goes through PlayGamesPlatform directly; it opens no screen.
    /// </summary>
    public void ShowSingleAchievement(int index)
    {
        if (CustomAuthentication.Access.IsAuthenticated)
        {
            PlayGamesPlatform.Instance.ReportProgress(scriptInterface.unlockableAchievementsIds[index], 100.0f, (bool success) => {
                if (success)
                {
                    UpdateDebugMessage("Successfully shown an achievements!");
                }
                else
                {
                    UpdateDebugMessage("Failed to show an achievements!");
                }
            });
        }
    }
    /// <summary>
    /// Opens the platform's list of all achievements; the debug line is written straight after the
    /// call is made.
    /// </summary>
    public void ShowMultipleAchievement()
    {
        if (CustomAuthentication.Access.IsAuthenticated)
        {
            Social.ShowAchievementsUI();//Showing all achievement IUI
            UpdateDebugMessage("Preparing to show all achievements. Please Wait...");
        }
    }
}
#endregion
