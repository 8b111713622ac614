/*
 * Runs a fuel countdown that, when it runs out, freezes the game behind an end panel until the
 * player refills, and also drives the exit-confirm and pause panels. Each panel sets
 * Time.timeScale and passes its state to the SwitchForSACar found in Awake as the mute flag.
 * Refilling starts an ad sequence when the stored "Interstitial Recieved" flag is 1, otherwise
 * requests a new ad, and restarts the countdown from showAdTime on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

    [System.NonSerialized]
    public bool backPressed;
    [System.NonSerialized]
    public bool pausePressed;

    public GameObject backPressPanel;
    public GameObject pausePanel;
    public GameObject fuelEndPanel;
    public GameObject loadingPanel;
    public RectTransform fuelBar;
    public RectTransform fuelBarEndPanel;
    public GameObject fuelBarBG;
    public Button continueButton;
    public string BundleId;
    public float showAdTime;
    float fuelCapacity;
    bool resetTimer;
    bool fuelEnded;
    Custom.SwitchForSACar switchForSACar;

    /// <summary>
    /// Being static, the remaining time is shared by every instance and keeps its value across
    /// scene loads, since Start resets only fuelCapacity.
    /// </summary>
    static float timer = 80f;

    private void Awake()
    {
        switchForSACar = FindObjectOfType(typeof (Custom.SwitchForSACar)) as Custom.SwitchForSACar;
    }

    // Use this for initialization
    void Start () {

       

        fuelCapacity = showAdTime;
        resetTimer = false;
        backPressed = false;
        pausePressed = false;
        ManageBackpress(backPressed);
        ManagePause(pausePressed);
        fuelEndPanel.SetActive(false);
        fuelEnded = false;
        loadingPanel.SetActive(false);

        if (PlayerPrefs.GetInt("Interstitial Recieved", 0) == 0)
        {
            AdmobAd.Instance().LoadInterstitialAd(true);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Escape is ignored while the fuel panel or pause panel is open; the toggled value opens
        // or closes the exit panel and is passed to AudioManager as the mute flag.
        if (Input.GetKeyDown(KeyCode.Escape) && !fuelEnded && !pausePressed)
        {
            backPressed = !backPressed;
            ManageBackpress(backPressed);
            switchForSACar.AudioManager(backPressed, false);
        }
        Timer();
    }

    public void closeBackpress()
    {
        backPressed = false;
        ManageBackpress(false);
        switchForSACar.AudioManager(backPressed, false);
    }

    void Timer ()
    {
        if (!backPressed && !pausePressed)
        {
            // The countdown uses scaled time, so it halts when timeScale is zero; once the timer
            // is below zero, or fuel has ended, FuelEnded runs again each frame to animate the
            // refill.
            if (timer >= 0 && !fuelEnded)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                FuelEnded();
            }
            // resetTimer is set by FuelRefilled, so the restart at showAdTime happens on the next
            // frame with no panel open.
            if (resetTimer)
            {
                timer = showAdTime;
                fuelCapacity = showAdTime;
                resetTimer = false;
            }
            FuelBar(fuelBar);
        }
    }

    /// <summary>
    /// Scale is timer / fuelCapacity, e.g. 40 / 80 gives a half bar.
    /// </summary>
    void FuelBar (RectTransform fuelBar)
    {
        // The bar is rescaled only while its current x scale is at least -0.1, and its background
        // is hidden once that scale reaches zero or less.
        if (fuelBar.localScale.x >= -0.1f)
        {
            fuelBar.localScale = new Vector3(timer / fuelCapacity, 1, 1);
        }

        if (fuelBar.localScale.x <= 0)
        {
            fuelBarBG.SetActive(false);
        }
    }

    void FuelEnded ()
    {
        // This call sees the value from before the next line, so the first frame passes false and
        // later frames pass true.
        switchForSACar.AudioManager(fuelEnded, false);

        fuelEnded = true;
        fuelEndPanel.SetActive(true);
        Time.timeScale = 0f;

        // Refill runs on real time at 80 units a second; with fuelCapacity 80 the bar fills in
        // about one second and stops once timer exceeds fuelCapacity.
        if (timer <= fuelCapacity)
        {
            timer += Time.unscaledDeltaTime * 80;
        }

        FuelBar(fuelBarEndPanel);
        FuelBar(fuelBar);

        // Continue stays disabled until the end-panel bar reaches full scale.
        if (fuelBarEndPanel.localScale.x < 1)
        {
            continueButton.interactable = false;
        }
        else
        {
            continueButton.interactable = true;
        }
    }

    public void FuelRefilled ()
    {
        if (PlayerPrefs.GetInt("Interstitial Recieved", 0) == 1)
        {
            StartCoroutine(WaitForAd());
        }
        else
        {
            AdmobAd.Instance().LoadInterstitialAd(true);
        }

        Time.timeScale = 1f;
        resetTimer = true;
        fuelEndPanel.SetActive(false);
        fuelBarBG.SetActive(true);
        fuelEnded = false;

        switchForSACar.AudioManager(fuelEnded, false);
        IAS_Manager.Instance.ResetMainBanners();
    }

    /// <summary>
    /// Shows the loading panel for two real seconds, shows the interstitial, hides the panel a
    /// second later, then requests the next ad twelve seconds on.
    /// </summary>
    IEnumerator WaitForAd ()
    {
        loadingPanel.SetActive(true);
        yield return new WaitForSecondsRealtime(2f);
        AdmobAd.Instance().ShowInterstitialAd();
        yield return new WaitForSecondsRealtime(1f);
        loadingPanel.SetActive(false);
        yield return new WaitForSecondsRealtime(12f);
        AdmobAd.Instance().LoadInterstitialAd(true);
    }

    void ManageBackpress(bool state)
    {
        backPressPanel.SetActive(state);
        if (state)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    void ManagePause(bool state)
    {
        pausePanel.SetActive(state);
        if (state)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public void BackpressButtons(string name)
    {
        switch(name)
        {
            case "Yes":
                Application.Quit();
                break;

            case "No":
                backPressed = !backPressed;
                ManageBackpress(backPressed);
                switchForSACar.AudioManager(backPressed, false);
                break;

            case "Rate":
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + BundleId);
                break;
        }
    }

    /// <summary>
    /// Returning here keeps pause from opening over the exit panel.
    /// </summary>
    public void PauseButton()
    {
        if (backPressed)
        {
            return;
        }
        pausePressed = !pausePressed;
        ManagePause(pausePressed);
        switchForSACar.AudioManager(pausePressed, false);
    }

    public void PauseButtons (string name)
    {
        switch (name)
        {
            case "Resume":
                pausePressed = !pausePressed;
                ManagePause(pausePressed);
                switchForSACar.AudioManager(pausePressed, false);
                break;

            case "Main Menu":
                if (PlayerPrefs.GetInt("Interstitial Recieved", 0) == 1)
                {
                    AdmobAd.Instance().ShowInterstitialAd();
                }
                // Toggling pause off here restores timeScale to 1 before the menu scene loads.
                pausePressed = !pausePressed;
                ManagePause(pausePressed);
                SceneManager.LoadScene("Menu");
                break;
        }
    }
}
