/*
 * Toggles a set of objects along with this object's own Image and child Text, freezing time and
 * pausing audio while they are hidden. Once hidden, Update counts time and calls Disable again
 * after reEnableTime seconds, which flips everything back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForDesigner : MonoBehaviour {

    bool isDisable;
    public GameObject[] thingsToDisable;
    float hiddenTime;
    public float reEnableTime = 3;

    // Use this for initialization
    void Start () {
        isDisable = false;
    }

    // Update is called once per frame
    void Update () {

        if (isDisable)
        {
            // Unscaled time is needed because Disable sets timeScale to zero; with the default of
            // 3, the objects return after three real seconds.
            hiddenTime = hiddenTime + Time.unscaledDeltaTime;
            if (hiddenTime >= reEnableTime)
            {
                Disable();
            }
        }
    }

    public void Disable()
    {
        foreach (GameObject thing in thingsToDisable)
        {
            thing.SetActive(!thing.activeInHierarchy);
        }

        gameObject.GetComponent<Image>().enabled = !gameObject.GetComponent<Image>().enabled;
        gameObject.GetComponentInChildren<Text>().enabled = !gameObject.GetComponentInChildren<Text>().enabled;

        isDisable = !isDisable;

        if (isDisable)
        {
            hiddenTime = 0;
            Time.timeScale = 0;
            AudioListener.pause = true;
        }
        else
        {
            Time.timeScale = 1;
            AudioListener.pause = false;
        }
    }
}
