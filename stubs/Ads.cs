// Stand-in for the AdmobAd and IAS_Manager ad plug-ins: each call prints what was asked. No ad is
// ever received, so nothing here sets "Interstitial Recieved".
using System;

public class AdmobAd
{
    static readonly AdmobAd instance = new AdmobAd();

    public static AdmobAd Instance() => instance;

    public void LoadInterstitialAd(bool state) => Console.WriteLine($"AdmobAd.LoadInterstitialAd({state})");

    public void ShowInterstitialAd() => Console.WriteLine("AdmobAd.ShowInterstitialAd()");
}

public class IAS_Manager
{
    public static readonly IAS_Manager Instance = new IAS_Manager();

    public void ResetMainBanners() => Console.WriteLine("IAS_Manager.ResetMainBanners()");
}
