using System;
using System.Globalization;
using System.Linq;
using Custom;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Does Unity's part: builds the two scenes from code, runs the frames and hands on the player's input.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds of unscaled time per frame; wait turns seconds into a frame count with it, so wait
    /// 0.1 is 5 frames.
    /// </summary>
    const float FrameTime = 0.02f;

    public static void Start()
    {
        // Engine calls a builder inside Frame once the scene becomes current, after it has cleared
        // the old scene's objects and coroutines, so every load builds fresh objects.
        Engine.scenes["Menu"] = BuildMenu;
        Engine.scenes["Game"] = BuildGame;
        // This only records the scene name; the Frame call below builds the menu and runs its
        // Awake, Start and Update once.
        SceneManager.LoadScene("Menu");
        Engine.Frame(FrameTime);
    }

    static void BuildMenu()
    {
        MainMenuManager menu = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
        menu.loadingPanel = new GameObject("LoadingPanel");
        menu.fillerLoading = new GameObject("Filler", menu.loadingPanel).AddComponent<Image>();
        // The stub Image starts with fillAmount 1, so the loading bar is set back to empty here.
        menu.fillerLoading.fillAmount = 0;
        menu.backPress = new GameObject("QuitPanel");
        // The Rate button opens a store link built from this id, as the expected output in the
        // tests shows.
        menu.BundleId = "com.example.carplane";
    }

    static void BuildGame()
    {
        GameObject car = new GameObject("Car");
        car.AddComponent<Rigidbody>().mass = 1500;
        car.AddComponent<CarController>();
        car.AddComponent<CarUserControl>();
        car.AddComponent<CarAudio>();
        // The plane's controller, input and audio start disabled. Engine still calls their Awake,
        // which needs only an active object, but it holds back Start and Update until they are
        // enabled, so the car drives first.
        car.AddComponent<AeroplaneController>().enabled = false;
        car.AddComponent<AeroplaneUserControl2Axis>().enabled = false;
        car.AddComponent<AeroplaneAudio>().enabled = false;
        // The three sources on the car differ only by clip name. State and the tests find each
        // source by that name, so these strings must match theirs.
        foreach (string clip in new[] { "CarEngine", "JetEngine", "FlightWind" })
        {
            car.AddComponent<AudioSource>().clip = new AudioClip { name = clip };
        }
        SwitchForSACar switchForSACar = car.AddComponent<SwitchForSACar>();
        switchForSACar.wingsAnimator = new GameObject("Wings", car).AddComponent<Animator>();
        switchForSACar.jetParticleEffect_1 = new GameObject("Jet1", car).AddComponent<JetParticleEffect>();
        switchForSACar.jetParticleEffect_2 = new GameObject("Jet2", car).AddComponent<JetParticleEffect>();

        // hud is the parent of the fuel bar background and the shift button, and it is
        // ForDesigner's only target. Turning it off hides both through activeInHierarchy, while
        // their own activeSelf stays true.
        GameObject hud = new GameObject("HUD");
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.backPressPanel = new GameObject("QuitPanel");
        game.pausePanel = new GameObject("PausePanel");
        game.fuelEndPanel = new GameObject("FuelEndPanel");
        game.loadingPanel = new GameObject("LoadingPanel");
        game.fuelBarBG = new GameObject("FuelBarBG", hud);
        game.fuelBar = new GameObject("FuelBar", game.fuelBarBG).AddComponent<RectTransform>();
        // This object has the same name as the main bar but sits under the fuel-end panel, and
        // State reports the two bars separately.
        game.fuelBarEndPanel = new GameObject("FuelBar", game.fuelEndPanel).AddComponent<RectTransform>();
        game.continueButton = new GameObject("Continue", game.fuelEndPanel).AddComponent<Button>();
        game.BundleId = "com.example.carplane";
        game.showAdTime = 80;

        GameObject designer = new GameObject("ForDesigner");
        designer.AddComponent<Image>();
        new GameObject("Label", designer).AddComponent<Text>();
        designer.AddComponent<ForDesigner>().thingsToDisable = new[] { hud };

        // The shift Image starts white, which is the same as onImage, so the first ShiftClicked
        // shows a visible change to offImage.
        GameObject shift = new GameObject("SwapImage", hud);
        shift.AddComponent<Image>();
        SwapImage swapImage = shift.AddComponent<SwapImage>();
        swapImage.onImage = new Color(1, 1, 1);
        swapImage.offImage = new Color(0.5f, 0.5f, 0.5f);
    }

    public static T Get<T>()
    {
        // Searches every object of the current scene, active or not, in creation order, and
        // returns the first component of type T. First throws InvalidOperationException when there
        // is none, for example Get<GameManager> while the menu is loaded.
        return Engine.objects.Select(o => o.GetComponent<T>()).First(c => c != null);
    }

    /// <summary>
    /// Runs one command; false once the game has quit.
    /// </summary>
    public static bool Do(string line)
    {
        // Splits into at most four pieces, so the last piece keeps its spaces: "click GameManager
        // PauseButtons Main Menu" gives words[3] = "Main Menu".
        string[] words = line.Trim().Split(' ', 4);
        switch (words[0])
        {
            case "wait":
                // Runs one frame fewer than the count, because the Frame call after the switch
                // runs the last one. Example: wait 0.1 gives Round(5) = 5, so 4 frames run here
                // and 1 runs below. Any wait runs at least that final frame.
                for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 1; frames--)
                {
                    Engine.Frame(FrameTime);
                }
                break;
            case "key":
                // Enum.Parse throws ArgumentException for any name KeyCode does not define, which
                // in the stub means anything but Escape.
                Engine.down.Add(Enum.Parse<KeyCode>(words[1]));
                break;
            case "button":
                // Added as a string, which is what CrossPlatformInputManager.GetButtonDown looks
                // for. KeyCode values are added as enums, so the two never collide.
                Engine.down.Add(words[1]);
                break;
            case "click":
                // Takes the first object with that name and throws if there is none. Every
                // MonoBehaviour on it that has a public method with that name gets called.
                foreach (MonoBehaviour behaviour in Engine.objects.First(o => o.name == words[1]).GetComponents<MonoBehaviour>())
                {
                    System.Reflection.MethodInfo method = behaviour.GetType().GetMethod(words[2]);
                    // A method with parameters receives words[3] as its single string argument.
                    // The conditional reads words[3] only in that case, so a method without
                    // parameters needs no fourth word.
                    method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { words[3] });
                }
                break;
            case "drive":
                // Sets the car's velocity directly along x. The brake is the optional third word
                // and defaults to 0, so "drive 25 1" means speed 25 with brake 1.
                Get<Rigidbody>().velocity = new Vector3(Number(words[1]), 0, 0);
                Get<CarController>().BrakeInput = words.Length > 2 ? Number(words[2]) : 0;
                break;
            // Also catches an empty line, whose words[0] is "". No frame runs, and the loop in
            // Program goes on.
            default:
                Console.WriteLine("commands: wait SECONDS, key NAME, button NAME, click OBJECT METHOD [ARG], drive SPEED [BRAKE]");
                return true;
        }
        // This frame lets the scripts see the key, button or values the command just set.
        Engine.Frame(FrameTime);
        return !Engine.quit;
    }

    /// <summary>
    /// Uses the invariant culture, so "19.9" parses with a dot whatever the machine's locale. Bad
    /// input throws FormatException.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// What the screen shows, in one line.
    /// </summary>
    public static string State()
    {
        // Uses activeSelf, so a panel counts as open even when it sits under an inactive parent.
        // "-" stands for none.
        string open = string.Join(",", Engine.objects.Where(o => o.name.EndsWith("Panel") && o.activeSelf).Select(o => o.name));
        string state = $"[{Engine.scene}] time {Time.timeScale} | open: {(open == "" ? "-" : open)}";
        if (Engine.scene == "Menu")
        {
            // A fill amount such as 0.3 is printed as 0.30.
            return state + $" | loading {Get<MainMenuManager>().fillerLoading.fillAmount:0.00}";
        }
        GameManager game = Get<GameManager>();
        SwitchForSACar car = Get<SwitchForSACar>();
        SwapImage shift = Get<SwapImage>();
        // Lists the clip names of muted car sources, for example "CarEngine" while flying or while
        // a menu is open.
        string muted = string.Join(",", car.GetComponents<AudioSource>().Where(a => a.mute).Select(a => a.clip.name));
        // The fuel values are x scales of the two bars, where 1 is full. The hud is judged through
        // the shift button, which sits under hud.
        return state + $" | fuel {game.fuelBar.localScale.x:0.00} end bar {game.fuelBarEndPanel.localScale.x:0.00}"
            + $" continue {(game.continueButton.interactable ? "on" : "off")}"
            + $" | {(car.isFlying ? "plane" : "car")} gravity {(Get<Rigidbody>().useGravity ? "on" : "off")} muted: {(muted == "" ? "-" : muted)}"
            + $" | hud {(shift.gameObject.activeInHierarchy ? "shown" : "hidden")}"
            + $" | shift {shift.GetComponent<Image>().color}";
    }
}
