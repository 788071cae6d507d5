/*
 * Turns the result of a sign-in or sign-out attempt into screen changes. CallBacks_Authentication
 * reduces its two flags to one authenticated flag. CustomAuthCallback then shows the menu display
 * and relabels the SignIn button. When the player is signed in, it also copies the player's name
 * and photo into every registered RefreshUserInfo.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

#region Class: Callback Authentication
public class CallbackAuthentication
{
    private ScriptInterface scriptInterface;
    
    private CallbackAuthentication()
    {
        scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
    }
    
    private static CallbackAuthentication access = null;
    // STATIC PROPERTIES
    public static CallbackAuthentication Access
    {
        get
        {
            if (access == null)
            {
                access = new CallbackAuthentication();
            }
            return access;
        }
    }
    /// <summary>
    /// Only initiate true with success true counts as signed in. A failed sign-in (true, false) and
    /// a sign-out, which CustomAuthentication reports as (false, true), both lead to the signed-out
    /// state.
    /// </summary>
    public void CallBacks_Authentication(bool initiate, bool success)
    {
        if (initiate)
        {
            if (success)
            {
                CustomAuthCallback(true);
            }
            else
            {
                CustomAuthCallback(false);
            }
        }
        else
        {
            CustomAuthCallback(false);
        }
    }
    
    /// <summary>
    /// Needs an active object named SignIn with a Text child; GameObject.Find returns null
    /// otherwise and the label update throws.
    /// </summary>
    public void CustomAuthCallback(bool isAuthenticated)
    {
		//Change Auth Display to Lobby Display.
		CustomRefereces.Access.SelectMainDisplay("MenuDisplay").SetActive(true);
        if (isAuthenticated)
        {
            GameObject.Find("SignIn").GetComponentInChildren<Text>().text = "SIGN OUT";
            string displayName = PlayGamesPlatform.Instance.GetUserDisplayName();
            // The photo is downloaded once, blocking until the download ends, and the same texture
            // is then given to each RefreshUserInfo.
            Texture2D photoImage = CustomTexture.Access.Download(PlayGamesPlatform.Instance.GetUserImageUrl());

            foreach (RefreshUserInfo userInfo in CustomRefereces.Access.refreshUserInfos)
            {
                userInfo.userName.text = displayName;
                userInfo.userPhoto.texture = photoImage;
            }
        }
        else
        {
            GameObject.Find("SignIn").GetComponentInChildren<Text>().text = "SIGN IN";
        }
    }
}
#endregion
