// Stand-in for the mobile ad, billing and sign-in service the game calls (IvyFacade, IvyConf,
// FacadeListener, AD_MODE, AD_POS). It is not the service: no ads are shown, no store or account is
// reached, nothing goes over the network. Ads, more-games and the free-coin offer only log a line;
// billing answers unpaid (no payment callback) unless a test's own code set PayForTests; sign-in
// refuses; OnQuit logs and quits the application. The callbacks in FacadeListener are raised only
// by DoBilling or by a test.
using System;
using UnityEngine;
using IceMediator;

public enum AD_MODE { Picture, Top, TEXT }

public enum AD_POS { MID_404, TOP_102, BOTTOM }

/// <summary>The service's remote switches.</summary>
public static class IvyConf {
	public static bool moreOn = true;
	public static bool voteOn = true;
	public static string voteUrl = "https://example.com/vote";
}

public class IvyFacade {
	static IvyFacade instance;
	public static IvyFacade Instance { get { return instance ?? (instance = new IvyFacade()); } }

	/// <summary>For tests only: DoBilling then reports a paid purchase. Nothing else sets it.</summary>
	public bool PayForTests;

	public void Init() { }

	public void ShowAd(AD_MODE mode, AD_POS pos) { Debug.Log("Ad: " + mode + " " + pos); }

	public void ShowMoreGame(bool show) { Debug.Log("Ad: more games"); }

	public bool HasFreeCoin() { return true; }

	/// <summary>The free-coin offer; it pays only when FacadeListener.OnGetFreeGoldSuccess is raised.</summary>
	public void ShowFreeCoin() { Debug.Log("Ad: free coin offer"); }

	public void OnQuit() {
		Debug.Log("Ad: exit");
		Application.Quit();
	}

	public void SignIn(Action onSuccess, Action onFail) {
		Debug.Log("Sign-in refused");
		if (onFail != null) onFail();
	}

	public bool HasAuthorised() { return false; }

	public bool IsBillingSupported() { return true; }

	public void DoBilling(int billingId) {
		Debug.Log("Billing " + billingId + (PayForTests ? ": paid" : ": not paid"));
		if (PayForTests) FacadeListener.OnPaymentSuccess(billingId, "");
	}
}

namespace IceMediator {
	/// <summary>The service's callbacks, as events.</summary>
	public static class FacadeListener {
		public static event Action<int> GetFreeGoldSuccessEvent;
		public static event Action<int, string> PaymentSuccessEvent;

		public static void OnGetFreeGoldSuccess(int gold) {
			if (GetFreeGoldSuccessEvent != null) GetFreeGoldSuccessEvent(gold);
		}

		public static void OnPaymentSuccess(int billingId, string data) {
			if (PaymentSuccessEvent != null) PaymentSuccessEvent(billingId, data);
		}
	}
}
