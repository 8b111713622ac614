/*
 * Tests the car-plane game end to end through Host. Each test starts at the menu, feeds commands
 * as a player would, and checks the objects Host wired up, along with Time, AudioListener,
 * PlayerPrefs and the lines the stubs print. xUnit creates a new JobTests for every test, and the
 * constructor resets the static engine and game state that would otherwise carry over, then loads
 * the menu again. Parallel runs are turned off for the assembly because this static state and the
 * redirected Console are shared. Play moves a test into the game with a full tank, and Printed
 * empties the captured output so that later checks see only newer lines.
 */
using System;
using System.IO;
using System.Linq;
using Custom;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Collects every line the stubs and Host print while this test runs.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // Console is global, which is one more reason test parallelisation is off.
        Console.SetOut(output);
        Engine.quit = false;
        Time.timeScale = 1;
        AudioListener.pause = false;
        Screen.sleepTimeout = 0;
        // The Ads stub never sets this key, so every test starts with no received ad, and a test
        // that needs one sets it to 1 itself.
        PlayerPrefs.SetInt("Interstitial Recieved", 0);
        Host.Start();
    }

    static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Host.Do's result is ignored, so commands after a quit still run frames.
            Host.Do(line);
        }
    }

    string Printed()
    {
        string printed = output.ToString();
        // Clearing makes the next call return only what was printed since this one.
        output.GetStringBuilder().Clear();
        return printed;
    }

    // The fuel timer is static: run it out and refill it, so the game starts with a full tank.
    static GameManager Play()
    {
        // Play loads the game. wait 0.1 covers the four frames the stub load needs at 0.3 per
        // frame. wait 85 goes past the roughly 80 s tank, and FuelRefilled restarts the drive, so
        // every test begins with the same full fuel state.
        Do("click MainMenuManager Play Game", "wait 0.1", "wait 85", "click GameManager FuelRefilled", "wait 0.1");
        return Host.Get<GameManager>();
    }

    /// <summary>
    /// Single throws unless exactly one car source has that clip name.
    /// </summary>
    static bool Muted(string clip) => Host.Get<SwitchForSACar>().GetComponents<AudioSource>().Single(a => a.clip.name == clip).mute;

    static void AssertPlane(bool plane)
    {
        Assert.Equal(plane, Host.Get<SwitchForSACar>().isFlying);
        // In plane mode all three plane behaviours are on and all three car behaviours are off.
        // Gravity is off, and only the car engine sound is muted.
        Assert.All(new MonoBehaviour[] { Host.Get<AeroplaneController>(), Host.Get<AeroplaneUserControl2Axis>(), Host.Get<AeroplaneAudio>() }, b => Assert.Equal(plane, b.enabled));
        Assert.All(new MonoBehaviour[] { Host.Get<CarController>(), Host.Get<CarUserControl>(), Host.Get<CarAudio>() }, b => Assert.Equal(!plane, b.enabled));
        Assert.Equal(!plane, Host.Get<Rigidbody>().useGravity);
        Assert.Equal(plane, Muted("CarEngine"));
    }

    // An open menu stops time and mutes the car; a shut one lets both run again.
    static void AssertMenu(GameObject panel, bool open)
    {
        // Checks activeSelf, the panel's own flag, and uses exact equality for the time scale.
        Assert.Equal(open, panel.activeSelf);
        Assert.Equal(open ? 0 : 1, Time.timeScale);
        Assert.Equal(open, Muted("CarEngine"));
    }

    [Fact]
    public void JumpTurnsTheCarIntoAPlaneAndBack()
    {
        Play();
        SwitchForSACar car = Host.Get<SwitchForSACar>();
        // drive runs its own frame first, so the car is already at speed 25 in the frame where
        // Jump is pressed.
        Do("drive 25", "button Jump");
        AssertPlane(true);
        Assert.True(car.wingsAnimator.GetBool("isFlyMode"));
        Assert.False(Muted("JetEngine") || Muted("FlightWind"));
        Do("button Jump");
        AssertPlane(false);
        Assert.False(car.wingsAnimator.GetBool("isFlyMode"));
        // Both jet particle effects end up on after landing.
        Assert.True(car.jetParticleEffect_1.particles && car.jetParticleEffect_2.particles);
    }

    [Fact]
    public void PlaneWaitsForSpeedTwentyAndReleasedBrake()
    {
        Play();
        // 19.9 is below the threshold, so the car stays a car.
        Do("drive 19.9", "button Jump");
        AssertPlane(false);
        // Even at speed 25, brake 1 keeps the car on the ground. No new Jump is pressed, so the
        // earlier press is still waiting.
        Do("drive 25 1");
        AssertPlane(false);
        // Exactly 20 with no brake is enough, and the switch happens without another Jump press.
        // The threshold includes 20, and the earlier press is remembered.
        Do("drive 20");
        AssertPlane(true);
    }

    [Fact]
    public void MenusInFlightMuteOnlyJetAndWind()
    {
        Play();
        // The two Escapes open and shut the quit panel in flight. The car engine stays muted
        // because the vehicle is a plane, while jet and wind sound play again.
        Do("drive 25", "button Jump", "key Escape", "key Escape");
        Assert.True(Muted("CarEngine"));
        Assert.False(Muted("JetEngine") || Muted("FlightWind"));
        // The pause panel stays open, and in flight it mutes jet and wind.
        Do("click GameManager PauseButton");
        Assert.True(Muted("JetEngine") && Muted("FlightWind"));
    }

    [Fact]
    public void FuelRunsOutThenRefillsBeforeContinueUnlocks()
    {
        GameManager game = Play();
        Do("wait 40");
        // Half the bar is left after 40 s of an 80 s tank.
        Assert.InRange(game.fuelBar.localScale.x, 0.49f, 0.51f);
        Assert.False(game.fuelEndPanel.activeSelf);
        // A total of 80.5 s has passed, so the tank is empty and the end panel is shown.
        Do("wait 40.5");
        Assert.True(game.fuelEndPanel.activeSelf);
        Assert.False(game.fuelBarBG.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // Continue stays locked while the end bar refills.
        Assert.False(game.continueButton.interactable);
        Do("wait 0.7");
        // Time.timeScale is 0 here, yet the end bar fills within 0.7 s, even though the stub's
        // scaled deltaTime is 0.
        Assert.True(game.fuelBarEndPanel.localScale.x >= 1);
        Assert.True(game.continueButton.interactable);
    }

    [Fact]
    public void ContinueRestartsTheDriveAndAsksForAnAd()
    {
        GameManager game = Play();
        Do("wait 81.5");
        Assert.True(Muted("CarEngine"));
        // Drops the output from the fuel run-out so that the checks below see only the refill.
        Printed();
        Do("click GameManager FuelRefilled");
        Assert.Equal(1, Time.timeScale);
        Assert.False(game.fuelEndPanel.activeSelf);
        Assert.True(game.fuelBarBG.activeSelf);
        // The main bar is back to exactly 1 after a refill.
        Assert.Equal(1, game.fuelBar.localScale.x);
        Assert.False(Muted("CarEngine"));
        string printed = Printed();
        Assert.Contains("IAS_Manager.ResetMainBanners()", printed);
        Assert.Contains("AdmobAd.LoadInterstitialAd(True)", printed);
    }

    [Fact]
    public void ReceivedAdIsShownBehindTheLoadingPanelAfterRefill()
    {
        GameManager game = Play();
        // Set after Play, so the ad is marked as received only for this refill.
        PlayerPrefs.SetInt("Interstitial Recieved", 1);
        Do("wait 81.5");
        Printed();
        // Together with the click's own frame, about 1.92 s has passed. The loading panel is up
        // and no ad has been shown yet.
        Do("click GameManager FuelRefilled", "wait 1.9");
        Assert.True(game.loadingPanel.activeSelf);
        Assert.DoesNotContain("AdmobAd", Printed());
        Do("wait 0.2");
        // The ad is shown between about 1.92 s and 2.12 s after the refill.
        Assert.Contains("AdmobAd.ShowInterstitialAd()", Printed());
        Do("wait 1");
        // The loading panel is gone by about 3.1 s.
        Assert.False(game.loadingPanel.activeSelf);
        Do("wait 11.8");
        // No new ad request comes up to about 14.9 s.
        Assert.DoesNotContain("AdmobAd", Printed());
        Do("wait 0.3");
        // The next ad request comes between about 14.9 s and 15.2 s.
        Assert.Contains("AdmobAd.LoadInterstitialAd(True)", Printed());
    }

    [Fact]
    public void ReceivedAdIsShownOnPlayAndMainMenuInsteadOfRequested()
    {
        // Set before Play, so starting the game shows the stored ad instead of requesting a new
        // one.
        PlayerPrefs.SetInt("Interstitial Recieved", 1);
        Printed();
        Do("click MainMenuManager Play Game", "wait 0.1");
        string printed = Printed();
        Assert.Contains("AdmobAd.ShowInterstitialAd()", printed);
        Assert.DoesNotContain("LoadInterstitialAd", printed);
        // "Main Menu" reaches PauseButtons whole as the fourth word.
        Do("click GameManager PauseButton", "click GameManager PauseButtons Main Menu");
        Assert.Contains("AdmobAd.ShowInterstitialAd()", Printed());
    }

    [Fact]
    public void EscapeOpensAndShutsTheQuitPanel()
    {
        GameManager game = Play();
        Do("key Escape");
        AssertMenu(game.backPressPanel, true);
        Do("key Escape");
        AssertMenu(game.backPressPanel, false);
    }

    [Fact]
    public void QuitPanelButtonsCloseRateAndQuit()
    {
        GameManager game = Play();
        // "No" closes the quit panel and restores time and sound.
        Do("key Escape", "click GameManager BackpressButtons No");
        AssertMenu(game.backPressPanel, false);
        // closeBackpress does the same for the quit panel's close button.
        Do("key Escape", "click GameManager closeBackpress");
        AssertMenu(game.backPressPanel, false);
        Printed();
        Do("click GameManager BackpressButtons Rate", "click GameManager BackpressButtons Yes");
        // Rate opens the store page built from BundleId, then Yes quits. Nothing else is printed.
        Assert.Equal("Application.OpenURL(https://play.google.com/store/apps/details?id=com.example.carplane)\nApplication.Quit()\n", Printed());
    }

    [Fact]
    public void QuitAndPauseMenusBlockEachOtherAndEscapeWaitsOutAnEmptyTank()
    {
        GameManager game = Play();
        // With the pause panel open, Escape does not open the quit panel.
        Do("click GameManager PauseButton", "key Escape");
        Assert.False(game.backPressPanel.activeSelf);
        // After Resume, Escape opens the quit panel, and the pause button is then ignored.
        Do("click GameManager PauseButtons Resume", "key Escape", "click GameManager PauseButton");
        Assert.False(game.pausePanel.activeSelf);
        // Escape closes the quit panel, the tank runs dry during the 81 s wait, and Escape then no
        // longer opens the quit panel.
        Do("key Escape", "wait 81", "key Escape");
        Assert.False(game.backPressPanel.activeSelf);
    }

    [Fact]
    public void PauseResumeAndBackToTheMenu()
    {
        GameManager game = Play();
        Do("click GameManager PauseButton");
        AssertMenu(game.pausePanel, true);
        Do("click GameManager PauseButtons Resume");
        AssertMenu(game.pausePanel, false);
        Printed();
        Do("click GameManager PauseButton", "click GameManager PauseButtons Main Menu");
        // Leaving through the pause menu resets the time scale to 1 before the menu loads.
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Menu", Engine.scene);
        // No ad is received, so going back to the menu shows none.
        Assert.DoesNotContain("ShowInterstitialAd", Printed());
    }

    [Fact]
    public void MainMenuStartsCleanAndPlayLoadsTheGame()
    {
        // The constructor has already loaded the menu and run one frame of it.
        MainMenuManager menu = Host.Get<MainMenuManager>();
        Assert.False(menu.loadingPanel.activeSelf || menu.backPress.activeSelf);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        // The constructor's menu frame requested an ad, and nothing has cleared the output yet.
        Assert.Contains("AdmobAd.LoadInterstitialAd(True)", Printed());
        Do("click MainMenuManager Play Game");
        Assert.True(menu.loadingPanel.activeSelf);
        float filled = menu.fillerLoading.fillAmount;
        Do("wait 0.02");
        // One more frame raises the fill by at least 0.01 above its earlier value, which itself is
        // at least 0.01.
        Assert.InRange(filled, 0.01f, menu.fillerLoading.fillAmount - 0.01f);
        Do("wait 0.1");
        // Five more frames are enough for the stub's four-frame load.
        Assert.Equal("Game", Engine.scene);
        string printed = Printed();
        Assert.Contains("AdmobAd.LoadInterstitialAd(True)", printed);
        Assert.DoesNotContain("ShowInterstitialAd", printed);
    }

    [Fact]
    public void MainMenuQuitPanelAndLinks()
    {
        MainMenuManager menu = Host.Get<MainMenuManager>();
        Do("key Escape");
        Assert.True(menu.backPress.activeSelf);
        Do("key Escape");
        Assert.False(menu.backPress.activeSelf);
        Do("key Escape", "click MainMenuManager BackpressButtons No");
        Assert.False(menu.backPress.activeSelf);
        Printed();
        // MoreGames takes its link as the fourth word.
        Do("click MainMenuManager BackpressButtons Rate", "click MainMenuManager MoreGames https://example.org", "click MainMenuManager BackpressButtons Yes");
        Assert.Equal("Application.OpenURL(https://play.google.com/store/apps/details?id=com.example.carplane)\nApplication.OpenURL(https://example.org)\nApplication.Quit()\n", Printed());
    }

    [Fact]
    public void ForDesignerHidesTheHudUntilClickedAgainOrTimedOut()
    {
        Play();
        ForDesigner designer = Host.Get<ForDesigner>();
        GameObject hud = designer.thingsToDisable[0];
        Do("click ForDesigner Disable");
        // Disable hides the hud, the button's own Image and its Text label, and stops time and
        // sound.
        Assert.False(hud.activeSelf || designer.GetComponent<Image>().enabled || designer.gameObject.GetComponentInChildren<Text>().enabled);
        Assert.Equal(0, Time.timeScale);
        Assert.True(AudioListener.pause);
        // A second click brings all of them back.
        Do("click ForDesigner Disable");
        Assert.True(hud.activeSelf && designer.GetComponent<Image>().enabled && designer.gameObject.GetComponentInChildren<Text>().enabled);
        Assert.Equal(1, Time.timeScale);
        Assert.False(AudioListener.pause);
        // After a third click the hud is still hidden 2.9 s later and shows again by 3.1 s, with
        // time running again.
        Do("click ForDesigner Disable", "wait 2.9");
        Assert.False(hud.activeSelf);
        Do("wait 0.2");
        Assert.True(hud.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ShiftButtonSetsOffColourFirstThenOn()
    {
        // Loads the game without Play, because fuel plays no part in this test.
        Do("click MainMenuManager Play Game", "wait 0.1");
        SwapImage shift = Host.Get<SwapImage>();
        Do("click SwapImage ShiftClicked");
        // The Image starts white, which is the same as onImage, so the first click sets the off
        // colour. Color is compared field by field.
        Assert.Equal(shift.offImage, shift.GetComponent<Image>().color);
        Do("click SwapImage ShiftClicked");
        Assert.Equal(shift.onImage, shift.GetComponent<Image>().color);
    }
}
