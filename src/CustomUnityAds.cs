/*
 * A lazily created singleton that drives Unity Ads. Initialize starts the service with the game id
 * held on the scene's ScriptInterface. The two Show methods play a placement only when it reports
 * ready, pass each result to CallbackAdvertisement as a tag string, and log through
 * ScriptInterface's debug display.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class CustomUnityAds{
	
	private ScriptInterface scriptInterface;

	/// <summary>
	/// Looks up the scene's ScriptInterface; that component's Awake calls Initialize through
	/// Access, so it exists when the lookup runs.
	/// </summary>
	private CustomUnityAds(){
		scriptInterface = UnityEngine.Object.FindObjectOfType<ScriptInterface>();
		UpdateDebugMessage("Custom unity ads is initialized!");
    }
     
	private static CustomUnityAds access = null;
 
    public static CustomUnityAds Access
    {
        get
        {
            // Created on first read and reused on every later read.
            if (access == null)
                access = new CustomUnityAds();

         	return access;
        }
    }

    private void UpdateDebugMessage(string newMessage){
    	scriptInterface.UpdateDebugMessage(newMessage);
    }

	public void Initialize(){
		if (Advertisement.isSupported){
			string assumption = "Custom unity ads is supported";
            Advertisement.Initialize(scriptInterface.androidGameId);
            // isInitialized is checked right after the call; when already true, a skipped-video ad
            // is shown at once.
            if (Advertisement.isInitialized){
				UnityAds_ShowSkippedAds();
            	UpdateDebugMessage(assumption + " and had been initialized!");
			}else{
				UpdateDebugMessage(assumption + " yet its NOT been initialized!");
            }
		}else{
			UpdateDebugMessage("Custom unity ads is NOT supported!");
		}
	}

	public void UnityAds_ShowSkippedAds(){
		// When the placement isn't ready, nothing is shown and nothing is logged.
		if (Advertisement.IsReady(scriptInterface.skippedVideoId)){
            ShowOptions skippedOptions = new ShowOptions { resultCallback = HandleSkippedAdsResult };
            Advertisement.Show(scriptInterface.skippedVideoId, skippedOptions);
            UpdateDebugMessage("Advertisement for skipped video is ready!");
		}
	}

    void HandleSkippedAdsResult (ShowResult result){
        // Finished, Skipped and Failed each forward their own tag and log line.
        switch (result){
            case ShowResult.Finished:
            	CallbackAdvertisement.Access.AdsUser_InteractionCallback("UnityAds_SkippedFinished");
            	UpdateDebugMessage("The skipped video ads was successfully shown.");
                break;
            case ShowResult.Skipped:
                CallbackAdvertisement.Access.AdsUser_InteractionCallback("UnityAds_SkippedVideoAds");
    			UpdateDebugMessage("The skipped video ads was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                CallbackAdvertisement.Access.AdsUser_InteractionCallback("UnityAds_SkippedFailed");
    			UpdateDebugMessage("The skipped video ads failed to be shown.");
                break;
        }
    }

    public void UnityAds_ShowRewardAds(){
        if (Advertisement.IsReady(scriptInterface.rewardedVideoId)){
            ShowOptions rewardOptions = new ShowOptions { resultCallback = HandleRewardAdsResult };
            Advertisement.Show(scriptInterface.rewardedVideoId, rewardOptions);
            UpdateDebugMessage("Advertisement for reward video is ready!");
        }
    }

    void HandleRewardAdsResult (ShowResult result){
        // Only Finished forwards the reward-finished tag; Skipped and Failed forward other values.
        switch (result){
            case ShowResult.Finished:
            	CallbackAdvertisement.Access.AdsUser_InteractionCallback("UnityAds_RewardFinished");
                UpdateDebugMessage("The reward video ads was successfully shown.");
                break;
            case ShowResult.Skipped:
                CallbackAdvertisement.Access.AdsUser_InteractionCallback("");
                UpdateDebugMessage("The reward video ads was skipped before reaching the end!?");
                break;
            case ShowResult.Failed:
                CallbackAdvertisement.Access.AdsUser_InteractionCallback("UnityAds_RewardFailed");
                UpdateDebugMessage("The reward video ads failed to be shown.");
                break;
        }
    }
}
