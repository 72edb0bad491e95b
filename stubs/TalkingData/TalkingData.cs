// Stand-in for the TalkingData Game Analytics SDK: nothing is sent; each report prints one log line
// naming the call and its values, e.g. "[TalkingData] TDGAItem.OnPurchase(addStep1, 1, 1)".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public enum AccountType
{
    ANONYMOUS,
    TYPE1,
    TYPE2
}

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
        TDLog.Write("TalkingDataGA.OnStart", appId, channelId);
    }

    public static void OnKill()
    {
        TDLog.Write("TalkingDataGA.OnKill");
    }

    // A query, not a report, so it prints nothing.
    public static string GetDeviceId()
    {
        // The id is made from the machine name, not by the SDK's own device identification.
        return "device-" + Environment.MachineName.ToLowerInvariant();
    }

    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        StringBuilder pairs = new StringBuilder("{");
        if (parameters != null)
        {
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                if (pairs.Length > 1)
                {
                    pairs.Append(", ");
                }
                pairs.Append(pair.Key).Append('=').Append(TDLog.Format(pair.Value));
            }
        }
        pairs.Append('}');
        TDLog.Write("TalkingDataGA.OnEvent", actionId, pairs.ToString());
    }
}

public class TDGAAccount
{
    private readonly string m_accountId;

    private TDGAAccount(string accountId)
    {
        m_accountId = accountId;
    }

    public static TDGAAccount SetAccount(string accountId)
    {
        TDLog.Write("TDGAAccount.SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetAccountName(string accountName)
    {
        TDLog.Write("TDGAAccount(" + m_accountId + ").SetAccountName", accountName);
    }

    public void SetAccountType(AccountType type)
    {
        TDLog.Write("TDGAAccount(" + m_accountId + ").SetAccountType", type);
    }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId)
    {
        TDLog.Write("TDGAMission.OnBegin", missionId);
    }

    public static void OnCompleted(string missionId)
    {
        TDLog.Write("TDGAMission.OnCompleted", missionId);
    }

    public static void OnFailed(string missionId, string cause)
    {
        TDLog.Write("TDGAMission.OnFailed", missionId, cause);
    }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        TDLog.Write("TDGAVirtualCurrency.OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public static void OnChargeSuccess(string orderId)
    {
        TDLog.Write("TDGAVirtualCurrency.OnChargeSuccess", orderId);
    }

    public static void OnReward(double virtualCurrencyAmount, string reason)
    {
        TDLog.Write("TDGAVirtualCurrency.OnReward", virtualCurrencyAmount, reason);
    }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        TDLog.Write("TDGAItem.OnPurchase", item, itemNumber, priceInVirtualCurrency);
    }

    public static void OnUse(string item, int itemNumber)
    {
        TDLog.Write("TDGAItem.OnUse", item, itemNumber);
    }
}

// The shared log line: "[TalkingData] Call(value, value, ...)", numbers in invariant culture.
internal static class TDLog
{
    public static void Write(string call, params object[] values)
    {
        string[] texts = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            texts[i] = Format(values[i]);
        }
        Debug.Log("[TalkingData] " + call + "(" + string.Join(", ", texts) + ")");
    }

    public static string Format(object value)
    {
        return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
