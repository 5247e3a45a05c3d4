// Stand-in for the AdMob plug-in (GoogleMobileAds.Api): no ads are served, it prints what a device would show.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public class AdRequest {
		public class Builder {
			/// <summary>
			/// The device id is ignored here, whereas the real builder records it on the request.
			/// </summary>
			public Builder AddTestDevice(string id) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize {
		public static readonly AdSize Banner = new AdSize("Banner");
		public static readonly AdSize MediumRectangle = new AdSize("MediumRectangle");
		internal readonly string name;
		AdSize(string name) { this.name = name; }
	}

	public enum AdPosition { Top, TopLeft }

	public class Reward : EventArgs {
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	static class Ads {
		public static void Log(string s) { Console.WriteLine("[ads] " + s); }
		// True if a load succeeds (device online); prints loaded / failed.
		public static bool Load(string kind) {
			bool ok = Application.internetReachability != NetworkReachability.NotReachable;
			Log(kind + (ok ? " loaded" : " failed to load: no network"));
			return ok;
		}
	}

	public class BannerView {
		readonly string kind;
		public bool visible { get; private set; }
		public BannerView(string adUnitId, AdSize size, AdPosition position) { kind = "banner (" + size.name + ")"; }
		public void LoadAd(AdRequest request) { if (Ads.Load(kind)) Show(); }
		public void Show() { visible = true; Ads.Log(kind + " shown"); }
		public void Hide() { visible = false; Ads.Log(kind + " hidden"); }
		public void Destroy() { visible = false; Ads.Log(kind + " destroyed"); }
	}

	public class InterstitialAd {
		bool loaded, destroyed;
		public InterstitialAd(string adUnitId) { }
		// A destroyed interstitial loads nothing more.
		public void LoadAd(AdRequest request) { loaded = !destroyed && Ads.Load("interstitial"); }
		public bool IsLoaded() { return loaded; }
		public void Show() { if (!loaded) return; loaded = false; Ads.Log("interstitial shown"); }
		public void Destroy() { loaded = false; destroyed = true; Ads.Log("interstitial destroyed"); }
	}

	public class RewardBasedVideoAd {
		static RewardBasedVideoAd instance;
		public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }
		public static void Reset() { instance = new RewardBasedVideoAd(); }
		bool loaded;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		RewardBasedVideoAd() { }
		public void LoadAd(AdRequest request, string adUnitId) { loaded = Ads.Load("video"); }
		public bool IsLoaded() { return loaded; }
		/// <summary>
		/// This stub grants a fixed reward of 1 "star" and raises OnAdRewarded, then OnAdClosed, at
		/// once inside Show. With the real plug-in, both come later, once the user has watched, and
		/// the reward is set per ad unit.
		/// </summary>
		public void Show() {
			if (!loaded) return;
			loaded = false;
			Ads.Log("video shown");
			Reward r = new Reward { Type = "star", Amount = 1 };
			Ads.Log(FormattableString.Invariant($"video reward {r.Amount} {r.Type}"));
			if (OnAdRewarded != null) OnAdRewarded(this, r);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}
}
