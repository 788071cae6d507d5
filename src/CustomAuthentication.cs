/*
 * Sets up Google Play Games and switches the player's sign-in state. Initialize configures and
 * activates the platform and registers CustomRealTimeMP's handler for incoming invitations. It
 * also enables saved games, then signs in at once if ScriptInterface asks for it.
 * InitiateAuthentication signs in when signed out, signs out when signed in, and passes each
 * result to CallbackAuthentication. A successful sign-in also fetches the player's stats into
 * PlayerPrefs. The single instance is made on the first read of Access.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

#region Class: CustomAuthentication
public class CustomAuthentication
{
    private DateTime initialDateTime;
    
    /// <summary>
    /// Records the creation time and logs through CustomRefereces, so CustomRefereces must be
    /// usable before the first read of Access.
    /// </summary>
    private CustomAuthentication()
    {
        initialDateTime = System.DateTime.Now;
        CustomRefereces.Access.scriptInterface.UpdateDebugMessage("Custom authentication initialized...");
    }
    
    private static CustomAuthentication access = null;
    
    // STATIC PROPERTIES
    public static CustomAuthentication Access
    {
        get
        {
            if (access == null)
            {
                access = new CustomAuthentication();
            }
            return access;
        }
    }

    public void Initialize()
    {
        //Always set true for GooglePlusNeeded,
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                                                .WithInvitationDelegate(CustomRealTimeMP.Access.OnInvitationReceived)
                                                .RequireGooglePlus().EnableSavedGames() .Build();
        // InitializeInstance must come before Activate so the activated platform uses this
        // configuration. After Activate, Social.localUser is the Play Games user that
        // RetrievePlayerStats relies on.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        
        CustomRefereces.Access.scriptInterface.UpdateDebugMessage("PlayGamesPlatform initialized & activated...");
        if (CustomRefereces.Access.scriptInterface.autoAuthenticate)
        {
            Access.InitiateAuthentication();
        }
    }
    
    /// <summary>
    /// Reads the Play Games local user, so the value is only meaningful after Initialize has run.
    /// </summary>
    public bool IsAuthenticated {
        get {return PlayGamesPlatform.Instance.localUser.authenticated;}
    }
    
    /// <summary>
    /// Acts as a toggle. Signing in is asynchronous: the auth display is shown now and the result
    /// arrives in the callback later. Signing out is immediate and is reported as (false, true),
    /// which CallbackAuthentication treats as signed out.
    /// </summary>
    public void InitiateAuthentication()
    {
        if (!IsAuthenticated)
        {
			CustomRefereces.Access.SelectMainDisplay("AuthDisplay").SetActive(true);
            Social.localUser.Authenticate(success =>
                {
                    if (success)
                    {
						// Stats are requested before the UI callback but arrive later on their
						// own, so PlayerPrefs may not hold them yet when the menu appears.
						RetrievePlayerStats();
                        CallbackAuthentication.Access.CallBacks_Authentication(true,true);
                        CustomRefereces.Access.scriptInterface.UpdateDebugMessage("Authentication succeeded!");
                    }
                    else
                    {
                        CallbackAuthentication.Access.CallBacks_Authentication(true, false);
                        CustomRefereces.Access.scriptInterface.UpdateDebugMessage("Authentication failed!");
                    }
                });
        }
        else
        {
            PlayGamesPlatform.Instance.SignOut();
            CallbackAuthentication.Access.CallBacks_Authentication(false,true);
            CustomRefereces.Access.scriptInterface.UpdateDebugMessage("Deauthentication succeeded!");
        }
    }
    
    
    
    public void RetrievePlayerStats()
    {// Retrieve Google Play Game User Stats.
        ((PlayGamesLocalUser)Social.localUser).GetStats((rc, stats) =>
        {
            // Any status code not above CommonStatusCodes.Success counts as success. Other codes
            // only log a problem and leave earlier PlayerPrefs values unchanged.
            if(rc <= CommonStatusCodes.Success)
            {
                // Every value is stored as text: booleans become "True" or "False" and numbers
                // their default string form, so readers must parse them back.
                PlayerPrefs.SetString("PlayerStats_Validity", Convert.ToString(stats.Valid));
                PlayerPrefs.SetString("PlayerStats_HasPlayed", Convert.ToString(stats.HasDaysSinceLastPlayed()));
                PlayerPrefs.SetString("PlayerStats_HasPurchased", Convert.ToString(stats.HasNumberOfPurchases()));
                PlayerPrefs.SetString("PlayerStats_NumberOfPurchase", Convert.ToString(stats.NumberOfPurchases));
                PlayerPrefs.SetString("PlayerStats_NumberOfSession", Convert.ToString(stats.NumberOfSessions));
                PlayerPrefs.SetString("PlayerStats_AvgSessionTime", Convert.ToString(stats.AvgSessonLength));
                PlayerPrefs.SetString("PlayerStats_DaysLastPlayed", Convert.ToString(stats.DaysSinceLastPlayed));
                CustomRefereces.Access.scriptInterface.UpdateDebugMessage("Common Status: " + rc + " \n" +
                                  "     Validity: " + stats.Valid + "\n" +
                                  "     HasPlayed: " + stats.HasDaysSinceLastPlayed() + "\n" +
                                  "     HasPurchased: " + stats.HasNumberOfPurchases() + "\n" +
                                  "     NumberOfPurchace: " + stats.NumberOfPurchases + " purchase.\n" +
                                  "     NumberOfSession: " + stats.NumberOfSessions + " session.\n" +
                                  "     AvgSessionLength: " + stats.AvgSessonLength + " minute.\n" +
                                  "     DaySinceLastPlayed: last " + stats.DaysSinceLastPlayed + " day.");
                CustomRefereces.Access.scriptInterface.UpdateDebugMessage("Successfully inquired your User Stats!");
			}else {
                CustomRefereces.Access.scriptInterface.UpdateDebugMessage("There is a problem getting your User Stats!");
            }
        });
    }
}
#endregion
