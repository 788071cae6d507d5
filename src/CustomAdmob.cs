/*
 * Loads and shows Google Mobile Ads banner, interstitial and rewarded video ads for the demo, with
 * ad unit IDs and targeting keywords taken from ScriptInterface. Initialize must run first: it
 * wires the rewarded video events and requests one ad of each kind. Showing an interstitial or
 * rewarded video shows it only if it has loaded, then requests the next one, while showing a
 * banner replaces the old banner. Banner and interstitial events are passed by name to
 * CallbackAdvertisement, and every event writes a debug line. GoogleMobileAdsDemoHandler handles
 * in-app purchases started from an interstitial.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using System;

#region Class: Monetization Demo Handler
/* Monetization Demo Handler = for activating IAP prototype
 * please use this area as generator for your IAP.
 */
public class GoogleMobileAdsDemoHandler : IDefaultInAppPurchaseProcessor
{
    /// <summary>
    /// Purchases are accepted only for SKUs listed here, compared by exact string equality.
    /// </summary>
    private readonly string[] validSkus =
    {
        "android.test.purchased"
    };

    public GoogleMobileAdsDemoHandler() { }

    /// <summary>
    /// Finishes the purchase first, then records the message in CustomAdmob's OutputMessage and on
    /// the debug display; no item is credited here.
    /// </summary>
    public void ProcessCompletedInAppPurchase(IInAppPurchaseResult result)
    {
        result.FinishPurchase();
        CustomAdmob.OutputMessage = "Purchase Succeeded! Credit user here.";
        CustomAdmob.Access.UpdateDebugMessage("Purchase Succeeded! Credit user here.");
    }

    /// <summary>
    /// Scans validSkus in order and returns true at the first match. A miss is logged with the SKU
    /// before returning false, and a null sku never matches.
    /// </summary>
    public bool IsValidPurchase(String sku)
    {
        foreach (string validSku in this.validSkus)
        {
            if (sku == validSku)
            {
                return true;
            }
        }
        CustomAdmob.Access.UpdateDebugMessage("SKU has not been found! SKU: " + sku);
        return false;
    }

    public string AndroidPublicKey
    {
        get { return null; }
    }
}
#endregion

#region Class: Monetization
public class CustomAdmob
{
    private static CustomAdmob access;
    private static string outputMessage = string.Empty;
    private ScriptInterface scriptInterface;
    /// <summary>
    /// Each field holds the current ad of its kind. bannerView and interstitial are replaced by
    /// every request, while rewardBasedVideo is the library's shared instance, set once in
    /// Initialize.
    /// </summary>
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    public static string OutputMessage
    {
        set { outputMessage = value; }
    }
    
    /// <summary>
    /// Runs on the first read of Access and looks up the scene's ScriptInterface, whose IDs and
    /// keywords every ad request reads.
    /// </summary>
    private CustomAdmob(){
        scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
    }
    
    public static CustomAdmob Access
    {
        get
        {
            if (access == null)
            {
                access = new CustomAdmob();
            }
            return access;
        }
    }
    
	public void UpdateDebugMessage(string newMessage)
    {
        scriptInterface.UpdateDebugMessage(newMessage);
        
    }

    /// <summary>
    /// Handlers are added to the shared RewardBasedVideoAd instance, so calling Initialize twice
    /// would deliver each rewarded video event twice. It must run before Admob_ShowIntertitial or
    /// Admob_ShowRewardVideo, which use the fields it sets.
    /// </summary>
    public void Initialize()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
        RequestBanner();
        RequestInterstitial();
        RequestRewardBasedVideo();

        UpdateDebugMessage("Custom admob initialized!");
    }
    
    /// <summary>
    /// Each call destroys the previous BannerView, then builds and loads a new one.
    /// </summary>
    public void Admob_ShowBannerView()
    {
        RequestBanner();
    }
    
    /// <summary>
    /// Destroys the banner bannerView holds, the only one alive. It is null until Initialize or
    /// Admob_ShowBannerView has run.
    /// </summary>
    public void Admob_DestroyBannerView()
    {
        bannerView.Destroy();
    }
    
    /// <summary>
    /// Shows the current interstitial if it has loaded, then replaces the field with a newly
    /// requested one. An interstitial that had not finished loading is dropped without being shown.
    /// </summary>
    public void Admob_ShowIntertitial()
    {
        ShowInterstitial();
        RequestInterstitial();
    }
    
    /// <summary>
    /// Unlike the interstitial, the same rewardBasedVideo instance is asked to load again after
    /// showing, and the handlers added in Initialize stay attached.
    /// </summary>
    public void Admob_ShowRewardVideo()
    {
        ShowRewardBasedVideo();
        RequestRewardBasedVideo();
    }
    
    /// <summary>
    /// Destroying the previous banner first keeps only one BannerView alive. The new one is a
    /// smart-size banner placed at the top of the screen.
    /// </summary>
    private void RequestBanner()
    {
        string adUnitId = this.scriptInterface.bannerViewId;
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        bannerView.OnAdOpening += this.HandleAdOpened;
        bannerView.OnAdClosed += this.HandleAdClosed;
        bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;
        AdRequest request = createAdRequest();
        bannerView.LoadAd(request);
    }
    
    private void RequestInterstitial()
    {
        string adUnitId = this.scriptInterface.intertitialId;
        
        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;
        // A new purchase processor is attached to each interstitial, so every one accepts
        // purchases only for the SKUs in GoogleMobileAdsDemoHandler.
        interstitial.SetInAppPurchaseProcessor(new GoogleMobileAdsDemoHandler());
        AdRequest request = createAdRequest();
        interstitial.LoadAd(request);
    }
    
    /// <summary>
    /// Reads targetKeyword[0] to [7], so ScriptInterface must supply at least eight keywords or
    /// this throws IndexOutOfRangeException. A fixed ninth keyword is always added. Every banner,
    /// interstitial and rewarded request is built here.
    /// </summary>
    private AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
            .AddKeyword(scriptInterface.targetKeyword[0])
            .AddKeyword(scriptInterface.targetKeyword[1])
            .AddKeyword(scriptInterface.targetKeyword[2])
            .AddKeyword(scriptInterface.targetKeyword[3])
            .AddKeyword(scriptInterface.targetKeyword[4])
            .AddKeyword(scriptInterface.targetKeyword[5])
            .AddKeyword(scriptInterface.targetKeyword[6])
            .AddKeyword(scriptInterface.targetKeyword[7])
            .AddKeyword("Demo Studio")
            .Build();
    }
    
    /// <summary>
    /// Needs Initialize to have set rewardBasedVideo. The ad unit ID is passed with each load
    /// rather than fixed on an ad object.
    /// </summary>
    private void RequestRewardBasedVideo(){
        string adUnitId = this.scriptInterface.rewardedAdmobId;
        rewardBasedVideo.LoadAd(createAdRequest(), adUnitId);
    }
    
    /// <summary>
    /// When the ad has not loaded, only a log line is written, and the caller still requests a
    /// replacement straight after.
    /// </summary>
    private void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            this.UpdateDebugMessage("Interstitial is ready and shown.");
        }
        else
        {
            this.UpdateDebugMessage("Interstitial is not ready yet.");
        }
    }
    /// <summary>
    /// Same guard as ShowInterstitial: if the video has not loaded, only a log line is written.
    /// </summary>
    private void ShowRewardBasedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            this.UpdateDebugMessage("Reward video is ready and shown.");
        }
        else
        {
            this.UpdateDebugMessage("Reward video is not ready.");
        }
    }
    
    #region Monetize-BannerView
    /// <summary>
    /// The banner handlers forward fixed event names that CallbackAdvertisement matches, then log.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_BannerViewLoaded");
        this.UpdateDebugMessage("HandleAdLoaded event received.");
    }

    /// <summary>
    /// Load failures are only logged with the library's message; nothing here retries the request.
    /// </summary>
    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        this.UpdateDebugMessage("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_BannerViewOpened");
        this.UpdateDebugMessage("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_BannerViewClosed");
        this.UpdateDebugMessage("HandleAdClosed event received");
    }

    /// <summary>
    /// Leaving the application through the banner is reported to CallbackAdvertisement as a click.
    /// </summary>
    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_BannerViewClicked");
        this.UpdateDebugMessage("HandleAdLeftApplication event received");
    } 
    #endregion Monetize-BannerView

    #region  Monetize-Intertitial
    /// <summary>
    /// Same pattern as the banner handlers, using the interstitial event names.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_InterstitialLoaded");
        this.UpdateDebugMessage("HandleInterstitialLoaded event received.");
    }

    /// <summary>
    /// Only logged; a new interstitial is requested only when Admob_ShowIntertitial runs again.
    /// </summary>
    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        this.UpdateDebugMessage("HandleInterstitialFailedToLoad event received with message: " + args.Message);

    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_InterstitialOpened");
        this.UpdateDebugMessage("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleInterstitialClosing event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_InterstitialClosed");
        this.UpdateDebugMessage("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        // Leaving the application through the interstitial is reported to CallbackAdvertisement as
        // a click.
        CallbackAdvertisement.Access.AdsAdmob_InteractionCallback("AdsAdmob_InterstitialClicked");
        this.UpdateDebugMessage("HandleInterstitialLeftApplication event received");
    }
    #endregion  Monetize-Intertitial

    #region Monetize-RewardVideo
    /// <summary>
    /// The rewarded video handlers only log; none of them notify CallbackAdvertisement.
    /// </summary>
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleRewardBasedVideoLoaded event received.");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        this.UpdateDebugMessage("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleRewardBasedVideoClosed event received");
    }

    /// <summary>
    /// Logs the reward's amount and type. For example, an amount of 10 with type "coins" logs
    /// "...received for 10 coins". Nothing is credited here.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        this.UpdateDebugMessage("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        this.UpdateDebugMessage("HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion Monetize-RewardVideo
}
#endregion
