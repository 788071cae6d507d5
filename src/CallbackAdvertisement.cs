/*
 * Receives advertisement event names as plain strings and checks each one against a fixed set of
 * Admob and Unity Ads event names. One instance is made lazily on the first read of Access and
 * then reused. CustomAdmob's banner and interstitial handlers reach it that way and pass the name
 * of the event that fired.
 */
using UnityEngine;

#region Class: Callback Advertisement
public class CallbackAdvertisement
{
    private ScriptInterface scriptInterface;
    
    /// <summary>
    /// Runs once, on the first read of Access, so the scene's ScriptInterface is looked up at that
    /// moment; if none exists yet, scriptInterface stays null for the life of the instance.
    /// </summary>
    private CallbackAdvertisement(){
        scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
    }
    
    private static CallbackAdvertisement access = null;
    // STATIC PROPERTIES
    public static CallbackAdvertisement Access{
        get{
            if(access == null){
                access = new CallbackAdvertisement();
            }
            return access;
        }
    }
    
    /// <summary>
    /// Matching uses Contains, and each check stands alone rather than being an else-if, so a
    /// string that holds two names enters both branches. A null callBack throws on the first check.
    /// </summary>
    public void AdsAdmob_InteractionCallback(string callBack)
    {
        if (callBack.Contains("AdsAdmob_BannerViewLoaded")){
        }
        if (callBack.Contains("AdsAdmob_BannerViewOpened")){
        }
        if (callBack.Contains("AdsAdmob_BannerViewClosed")){
        }
        if (callBack.Contains("AdsAdmob_BannerViewClicked")){
        }
        if (callBack.Contains("AdsAdmob_InterstitialLoaded")){
        }
        if (callBack.Contains("AdsAdmob_InterstitialOpened")){
        }
        if (callBack.Contains("AdsAdmob_InterstitialClosed")){
        }
        if (callBack.Contains("AdsAdmob_InterstitialClicked")){
        }
    }
	/// <summary>
	/// Uses the same independent Contains checks, here on names for Unity Ads skippable and
	/// rewarded video results.
	/// </summary>
	public void AdsUser_InteractionCallback(string callBack)
    {
        if (callBack.Contains("UnityAds_SkippedFinished"))
        {
        }
        if (callBack.Contains("UnityAds_SkippedVideoAds"))
        {
        }
        if (callBack.Contains("UnityAds_SkippedFailed"))
        {
        }
        if (callBack.Contains("UnityAds_RewardFinished"))
        {
        }
        if (callBack.Contains("UnityAds_RewardFailed"))
        {
        }
    }
}
#endregion
