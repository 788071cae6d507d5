/*
 * Scene component that holds the inspector settings read by the Custom* singletons: ad and
 * placement ids, store and game-service id lists, and options. Its public methods forward button
 * and Dropdown input to those singletons. Awake initializes each service in turn, and
 * UpdateDebugMessage is the shared log those services write to.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ScriptInterface : MonoBehaviour
{
    [Header("AUTHENTICATIONS")]
    public bool autoAuthenticate;

    [Header("UNLOCKABLE ACHIEVEMENTS")]
    public string[] unlockableAchievementsIds;

    [Header("INCREMENTAL ACHIEVEMENTS")]
    public string[] incrementalAchievementsIds;

    [Header("PLAYER LEADERBOARD")]
    public string[] leaderboardIds;

    [Header("INAPP PURCHASE ID")]
    public string[] consumableId;
    public string[] nonConsumableId;
    public string[] subscriptionId;

	public Text debugDisplay;

	[Header("Admob INFORMATION: Required!")]
    public string bannerViewId = "YOUR_ADMOB_BANNER_ID";
	public string intertitialId = "YOUR_ADMOB_INTERSTITIAL_ID";
	public string rewardedAdmobId = "YOUR_ADMOB_REWARDED_ID";

	public string[] targetKeyword = {"Games", "Application", "Android", "Mobile", "RPG", "Simulation", "Business", "Google"};

	[Header("UnityAds INFORMATION: Required!")]
    public string androidGameId = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Placement ids that CustomUnityAds checks with IsReady and passes to Show.
    /// </summary>
    public string skippedVideoId = "skippedVideo";
    public string rewardedVideoId = "rewardedVideo";

    [Header("REALTIME INTERFACE:")]
    public bool defaultWaitingUI = true;

    [Header("DEBUG MESSAGE")]
    public bool debugDisplayEnabled = true;

    /// <summary>
    /// CustomRefereces is set up before any service is initialized.
    /// </summary>
    void Awake()
    {
        CustomRefereces.Access.Initialized();

        CustomAdmob.Access.Initialize();
    	CustomUnityAds.Access.Initialize();
        CustomAuthentication.Access.Initialize();
        CustomCloudSave.Access.Initialize();
        CustomIAP.Access.Initialize();
        CustomRealTimeMP.Access.Initialize();
    }

    /// <summary>
    /// Prepends "&gt; message" to the on-screen log, ignoring calls while debugDisplayEnabled is
    /// off.
    /// </summary>
    public void UpdateDebugMessage(string newMessage)
    {
        if(debugDisplayEnabled){
            string updateMessage = "> " + newMessage + "\n" + debugDisplay.text;
            string[] lengthCheck = updateMessage.Split('>');
            // Splitting on '>' gives one more piece than there are '>' marks, so up to 68 marked
            // entries are kept. The next message clears the log. A message containing '>' counts
            // extra.
            if(lengthCheck.Length < 70){
                debugDisplay.text = updateMessage;
            }else{
                // After a clear, the new message is written without its "> " prefix, so the count
                // starts again at zero.
                debugDisplay.text = newMessage + "\n" + "Debug message had been clear!";
            }
        }
    }

    public void AdsAdmob_BannerviewShow()
    {
        CustomAdmob.Access.Admob_ShowBannerView();
    }

    public void AdsAdmob_BannerviewDestroy()
    {
        CustomAdmob.Access.Admob_DestroyBannerView();
    }

    public void AdsAdmob_InterstitiaShow()
    {
    	CustomAdmob.Access.Admob_ShowIntertitial();
    }

    public void AdsAdmob_ShowRewardVideo()
    {
        CustomAdmob.Access.Admob_ShowRewardVideo();
    }

    public void AdsUnity_ShowSkippedVideoAds()
    {
        CustomUnityAds.Access.UnityAds_ShowSkippedAds();
    }

    public void AdsUnity_ShowRewardVideoAds()
    {
        CustomUnityAds.Access.UnityAds_ShowRewardAds();
    }

    public void Authentication_Initiate()
    {
        CustomAuthentication.Access.InitiateAuthentication();
    }

    /// <summary>
    /// The flag is passed through unchanged to the sync call.
    /// </summary>
    public void CloudSave_AutoIniteractions(bool toSave)
    {
        if(toSave){
            CustomCloudSave.Access.InitiateAutoSyncData(true);
        }else{
            CustomCloudSave.Access.InitiateAutoSyncData(false);
        }
    }

    public void CloudSave_ManualInteraction(bool toSave)
    {
        if(toSave){
            CustomCloudSave.Access.InitiateManualSyncData(true);
        }else{
            CustomCloudSave.Access.InitiateManualSyncData(false);
        }
    }

    public void CloudSave_AutoDelete()
    {
        CustomCloudSave.Access.DeleteAutoSavedGame();
    }

    /// <summary>
    /// The Dropdown's selected index is passed as the achievement index.
    /// </summary>
    public void Achievement_Unlock(Dropdown dropDown)
    {
        CustomAchievement.Access.UnlockAchievement(dropDown.value);
    }

    public void Achievemnt_Increment(Dropdown dropDown)
    {
        CustomAchievement.Access.IncrementAchievement(dropDown.value);
    }

    public void Achievement_ShowSingle(Dropdown dropDown)
    {
        CustomAchievement.Access.ShowSingleAchievement(dropDown.value);
    }

    public void Achievement_ShowMulti()
    {
        CustomAchievement.Access.ShowMultipleAchievement();
    }

    public void Leaderboard_ReportScore(int index){
        CustomLeaderboard.Access.ReportScoreLeaderboard(index);
    }

    public void Leaderboard_ShowSingle(Dropdown dropDown)
    {
        CustomLeaderboard.Access.ShowSingleLeaderboard(dropDown.value);
    }

    public void Leaderboard_LoadScores(Dropdown dropDown)
    {
        CustomLeaderboard.Access.LoadSingleLeaderboard(dropDown.value);
    }

    public void Leaderboard_ShowMulti()
    {
        CustomLeaderboard.Access.ShowAllLeaderboard();
    }

    public void ProcessQuest()
    {
    }

    public void ProcessEvents(){
    }

    public void InApp_BuyConsumable(int index){
        CustomIAP.Access.BuyConsumable(index);
    }

    public void InApp_BuyNonConsumable(int index){
        CustomIAP.Access.BuyNonConsumable(index);
    }

    public void InApp_BuySubscription(int index){
        CustomIAP.Access.BuySubscription(index);
    }

    public void RealTime_StartQuickGame(){
        CustomRealTimeMP.Access.CreateQuickGame();
    }

    public void RealTime_StartCustomGame(){
        CustomRealTimeMP.Access.CreateCustomGame();
    }

    public void RealTime_QuitCurrentGame(){
        CustomRealTimeMP.Access.QuitThisGame();
    }

    public void RealTime_ShowInvitations(){
        CustomRealTimeMP.Access.ShowInvitations();
    }

    public void RealTime_AcceptInvitation(bool accept){
        if(accept){
            CustomRealTimeMP.Access.AcceptInvitation();
        }else{
            CustomRealTimeMP.Access.DeclineInvitation();
        }
    }

    /// <summary>
    /// The four send methods route string arrays to separate real-time channels; AICharacter uses
    /// the game-updates one.
    /// </summary>
    public void RealTime_SendMessageUpdates(string[] humanMessage){
        CustomRealTimeMP.Access.SendMessageUpdates(humanMessage);
    }

    public void RealTime_SendGameUpdates(string[] game){
        CustomRealTimeMP.Access.SendGameUpdates(game);
    }

    public void RealTime_SendMovementUpdates(string[] movementUpdates){
        CustomRealTimeMP.Access.SendMovementUpdates(movementUpdates);
    }

    public void RealTime_SendActionsUpdates(string[] actionsUpdates){
        CustomRealTimeMP.Access.SendActionUpdates(actionsUpdates);
    }
}
