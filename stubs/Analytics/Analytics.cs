// Stand-in for Google Analytics for Unity (GoogleAnalyticsV3, TransactionHitBuilder) and Unity
// Analytics (UnityEngine.Analytics.Analytics): every call is written to Debug.Log, nothing more.
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static GoogleAnalyticsV3 instance;

    static GoogleAnalyticsV3()
    {
        EngineHost.Resetting += () => instance = null;
    }

    void Awake()
    {
        instance = this;
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GA event: " + eventCategory + "/" + eventAction + "/" + eventLabel + " = " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA screen: " + title);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        Debug.Log("GA transaction: " + builder);
    }
}

public class TransactionHitBuilder
{
    string m_TransactionID;
    string m_Affiliation;
    double m_Revenue;
    double m_Tax;
    double m_Shipping;
    string m_CurrencyCode;

    public TransactionHitBuilder SetTransactionID(string transactionID)
    {
        m_TransactionID = transactionID;
        return this;
    }

    public TransactionHitBuilder SetAffiliation(string affiliation)
    {
        m_Affiliation = affiliation;
        return this;
    }

    public TransactionHitBuilder SetRevenue(double revenue)
    {
        m_Revenue = revenue;
        return this;
    }

    public TransactionHitBuilder SetTax(double tax)
    {
        m_Tax = tax;
        return this;
    }

    public TransactionHitBuilder SetShipping(double shipping)
    {
        m_Shipping = shipping;
        return this;
    }

    public TransactionHitBuilder SetCurrencyCode(string currencyCode)
    {
        m_CurrencyCode = currencyCode;
        return this;
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) revenue {2} tax {3} shipping {4} {5}",
            m_TransactionID, m_Affiliation, m_Revenue, m_Tax, m_Shipping, m_CurrencyCode);
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only Ok is defined in this stub; Unity's AnalyticsResult also has failure values such as
    /// NotInitialized and AnalyticsDisabled.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class Analytics
    {
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Debug.Log("Unity Analytics transaction: " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
            // This stub always returns Ok, while Unity Analytics can report a failure such as
            // NotInitialized.
            return AnalyticsResult.Ok;
        }
    }
}
