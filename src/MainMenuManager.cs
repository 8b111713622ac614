/*
 * Keeps the device awake, requests an interstitial ad on load, toggles an exit panel with Escape,
 * and loads the chosen scene asynchronously behind a loading panel whose fill image tracks load
 * progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour {

    public GameObject loadingPanel;
    AsyncOperation loading;
    public Image fillerLoading;
    public GameObject backPress;
    public string BundleId;

    private void Awake()
    {
        loadingPanel.SetActive(false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AdmobAd.Instance().LoadInterstitialAd(true);
        backPress.SetActive(false);
    }

    private void Update()
    {
        // loading is assigned in Play right after the panel is shown, so by the next frame it
        // holds the running operation.
        if (loadingPanel.activeInHierarchy)
        {
            fillerLoading.fillAmount = loading.progress;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            backPress.SetActive(!backPress.activeInHierarchy);
        }
    }

    public void BackpressButtons(string name)
    {
        switch (name)
        {
            case "Yes":
                Application.Quit();
                break;

            case "No":
                backPress.SetActive(!backPress.activeInHierarchy);
                break;

            case "Rate":
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + BundleId);
                break;
        }
    }
    public void Play (string sceneName)
    {
        loadingPanel.SetActive(true);

        // The stored flag must be 1 before an interstitial is shown.
        if (PlayerPrefs.GetInt("Interstitial Recieved", 0) == 1)
        {
            AdmobAd.Instance().ShowInterstitialAd();
        }

        loading = SceneManager.LoadSceneAsync(sceneName);
    }

    public void MoreGames (string link)
    {
        Application.OpenURL(link);
    }
}
