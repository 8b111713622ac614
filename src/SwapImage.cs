/*
 * Alternates a UI Image between two colours on each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapImage : MonoBehaviour
{
    public Color onImage;
    public Color offImage;
    bool shiftOn;

    // Use this for initialization
    void Start()
    {
        shiftOn = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The first click applies offImage, since shiftOn starts false, and the next applies onImage.
    /// </summary>
    public void ShiftClicked()
    {
        if (shiftOn)
        {
            GetComponent<Image>().color = onImage;
        }
        else
        {
            GetComponent<Image>().color = offImage;
        }
        shiftOn = !shiftOn;
    }
}
