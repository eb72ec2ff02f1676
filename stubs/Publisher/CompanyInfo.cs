// Stand-in for the publisher's company-info service (outside service; its pages are not rebuilt): each
// page is opened as a URL.
using Stubs;
using UnityEngine;

public class CompanyInfoManager
{
    public const string MoreGamesUrl = "https://example.com/more-games";
    public const string CustomerSupportUrl = "https://example.com/support";
    public const string PrivacyPolicyUrl = "https://example.com/privacy-policy";

    static CompanyInfoManager instance;

    static CompanyInfoManager() { Engine.OnReset += () => instance = null; }

    public static CompanyInfoManager Instance { get { return instance ?? (instance = new CompanyInfoManager()); } }

    public void DisplayMoreGamesPage() { Application.OpenURL(MoreGamesUrl); }

    public void DisplayCustomerSupportPage() { Application.OpenURL(CustomerSupportUrl); }

    public void DisplayPrivacyPolicy() { Application.OpenURL(PrivacyPolicyUrl); }
}
