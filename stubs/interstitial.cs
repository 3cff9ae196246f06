// Stand-in for the interstitial ad service, not rebuilt: no ad is shown, it only says that one was asked for.
using UnityEngine;

public class interstitial : MonoBehaviour {
	void ShowInterstitial () {
		Debug.Log("interstitial asked for (no ad is shown)");
	}
}
