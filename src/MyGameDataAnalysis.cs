/*
 * Reports account, mission, purchase and custom events to the TalkingData analytics SDK from one
 * persistent scene object. Awake keeps the first instance across scene loads, starts the SDK and
 * registers the device as an anonymous account, and any later copy destroys its own game object.
 * Other code reaches the object through _Instance, as MyAdMob does after a null check. The Report
 * methods pass their arguments straight to the SDK's static calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyGameDataAnalysis : MonoBehaviour
{
	public static MyGameDataAnalysis _Instance;
	public static string TalkingData_AppID = "YOUR_TALKINGDATA_APP_ID";
	public static string TalkingData_Channel = "play.google.com";

	private void Awake()
	{
		if (_Instance == null){
			DontDestroyOnLoad(gameObject);
			_Instance = this;
			Init();
			ReportUniqueID();
		}else if (_Instance != this){
			Destroy(gameObject);
		}
	}

	private void Start()
	{
	}

	void OnDestroy()
	{
		// Only the instance that was kept shuts the SDK down, so destroying a duplicate does not
		// end the session.
		if (_Instance == this) {
			TalkingDataGA.OnKill();
		}
	}

	private void Init()
	{
		Debug.Log("TalkingData init ...");
		TalkingDataGA.OnStart(TalkingData_AppID, TalkingData_Channel);
	}

	public void ReportUniqueID()
	{
		Debug.Log("ReportUniqueID");

		TDGAAccount account = TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId());
		account.SetAccountType(AccountType.ANONYMOUS);
	}

	public void ReportLogin()
	{
		Debug.Log("ReportLogin");

		// The account stays keyed by device id, and the login only changes its name and type. For
		// example, Google Play with id "7" and name "PLAYER" gives "GP-7-PLAYER" with TYPE2. Guest
		// and uninitialized logins get "GUEST" and ANONYMOUS.
		TDGAAccount account = TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId());
		string account_name;
		switch (Login.m_type) {
		case Login.LOGIN_FACEBOOK:
			account_name = "FB-" + Login.m_id + "-" + Login.m_name;
			break;
		case Login.LOGIN_GOOGLEPLAY:
			account_name = "GP-" + Login.m_id + "-" + Login.m_name;
			break;
		default:
			account_name = "GUEST";
			break;
		}
		if (!string.IsNullOrEmpty(account_name)) {
			account.SetAccountName(account_name);
		}
		switch (Login.m_type) {
		case Login.LOGIN_FACEBOOK:
			account.SetAccountType(AccountType.TYPE1);
			break;
		case Login.LOGIN_GOOGLEPLAY:
			account.SetAccountType(AccountType.TYPE2);
			break;
		default:
			account.SetAccountType(AccountType.ANONYMOUS);
			break;
		}
	}

	public void ReportMissionBegin(string missionID)
	{
		Debug.Log("ReportMissionBegin - " + missionID);
		TDGAMission.OnBegin(missionID);
	}

	public void ReportMissionCompleted(string missionID)
	{
		Debug.Log("ReportMissionCompleted - " + missionID);
		TDGAMission.OnCompleted(missionID);
	}

	public void ReportMissionFailed(string missionID, string reason)
	{
		Debug.Log("ReportMissionFailed - " + missionID + " (" + reason + ")");
		TDGAMission.OnFailed(missionID, reason);
	}

    public void ReportChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
		TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public void ReportChargeSuccess(string orderId)
    {
		TDGAVirtualCurrency.OnChargeSuccess(orderId);
    }

	public void ReportReword(double virtualCurrencyAmount, string reason)
	{
		TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
	}

	public void ReportItemPurchase(string item, int itemNumber, double priceInVirtualCurrency)
	{
		TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);
	}

	public void ReportItemUse(string item, int itemNumber)
	{
		TDGAItem.OnUse(item, itemNumber);
	}

	public void ReportEvent(string actionId, Dictionary<string, object> parameters = null)
	{
		// A null dictionary is replaced by an empty one, so the SDK always receives a parameter
		// object.
		if (parameters == null) {
			parameters = new Dictionary<string, object>();
		}
		TalkingDataGA.OnEvent(actionId, parameters);
	}

	public void ReportRefillHeart(int hp, string reason)
	{
		// Sends the heart count and the reason as parameters of a REFILL HEART event.
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("number", hp);
		parameters.Add("reason", reason);
		ReportEvent("REFILL HEART", parameters);
	}
}
