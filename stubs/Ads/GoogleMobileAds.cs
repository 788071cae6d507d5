// Stand-in for AdMob (GoogleMobileAds.Api): banner, interstitial and rewarded video ads that "load"
// at once (or fail when the ad unit id is empty) and raise their events synchronously on the caller's
// thread; plus the in-app purchase processor interfaces and the billing behind an interstitial's offer,
// which answers unpaid. Only the members the project calls.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		private AdRequest() { }

		public class Builder
		{
			public Builder AddKeyword(string keyword) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	/// <summary>Common load/show state of the stand-in ad kinds (not part of AdMob's API).</summary>
	public abstract class AdStandIn
	{
		protected bool loaded;
#pragma warning disable CS0067 // OnAdLeavingApplication: nobody leaves the app here
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
#pragma warning restore CS0067
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		internal AdStandIn() { }

		protected void Load(string adUnitId)
		{
			loaded = !string.IsNullOrEmpty(adUnitId);
			if (loaded) Raise(OnAdLoaded);
			else if (OnAdFailedToLoad != null)
				OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill: empty ad unit id" });
		}

		protected void Raise(EventHandler<EventArgs> handler) { if (handler != null) handler(this, EventArgs.Empty); }
		protected void RaiseOpening() { Raise(OnAdOpening); }
		protected void RaiseClosed() { Raise(OnAdClosed); }

		public bool IsLoaded() { return loaded; }
	}

	public class BannerView : AdStandIn
	{
		private readonly string adUnitId;
		private bool destroyed;

		public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request) { if (!destroyed) Load(adUnitId); }
		public void Destroy() { destroyed = true; loaded = false; }
	}

	/// <summary>
	/// With a purchase processor, a shown interstitial offers the product named by the setting
	/// ADMOB_IAP_SKU (none without it). A valid one goes to billing, which answers unpaid unless a
	/// test approved the purchase; a paid one is handed back to the processor to finish.
	/// </summary>
	public class InterstitialAd : AdStandIn
	{
		private static bool approveNext;
		private readonly string adUnitId;
		private IDefaultInAppPurchaseProcessor processor;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		// For tests only: the next valid purchase an ad offers is paid.
		public static void ApproveNextPurchaseForTest() { approveNext = true; }

		public void SetInAppPurchaseProcessor(IDefaultInAppPurchaseProcessor processor) { this.processor = processor; }

		public void LoadAd(AdRequest request) { Load(adUnitId); }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			RaiseOpening();
			string sku = Environment.GetEnvironmentVariable("ADMOB_IAP_SKU");
			if (processor != null && !string.IsNullOrEmpty(sku) && processor.IsValidPurchase(sku))
			{
				if (approveNext) processor.ProcessCompletedInAppPurchase(new InAppPurchaseResult(sku));
				else UnityEngine.Debug.Log("[AdMob] Purchase of " + sku + " not paid: billing declined it.");
				approveNext = false;
			}
			RaiseClosed();
		}
	}

	/// <summary>A paid purchase offered by an ad (not part of AdMob's API).</summary>
	public sealed class InAppPurchaseResult : IInAppPurchaseResult
	{
		private readonly string productId;

		internal InAppPurchaseResult(string productId) { this.productId = productId; }

		public void FinishPurchase() { UnityEngine.Debug.Log("[AdMob] Purchase of " + productId + " finished."); }
	}

	public class RewardBasedVideoAd : AdStandIn
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		private RewardBasedVideoAd() { }

		public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			RaiseOpening();
			Raise(OnAdStarted);
			if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
			RaiseClosed();
		}
	}

	public interface IInAppPurchaseResult
	{
		void FinishPurchase();
	}

	public interface IDefaultInAppPurchaseProcessor
	{
		void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);
		bool IsValidPurchase(string sku);
		string AndroidPublicKey { get; }
	}
}
