/*
 * Marks which option buttons are selected by swapping each button's Image sprite. For each
 * PickupButtonActivator, a Value text equal to its DestinationValue text gives the On sprite, and
 * any other text gives the Off sprite. Start runs the check once, and the public methods let UI
 * events run it again.
 */
using ZenteNo.Gps;
using UnityEngine;
using UnityEngine.UI;

public class PickupButton : MonoBehaviour
{
    public Image On;
    public Image Off;
    public PickupButtonActivator[] PickupLanguageArray;
    public PickupButtonActivator[] PickupQualityArray;
    public PickupButtonActivator[] PickupMovementArray;
    public PickupButtonActivator[] PickupLookingArray;
    // Use this for initialization
    void Start()
    {

        Pick();
    }

    public void Pick()
    {
        PickOptions();
        PickMovement();
    }

    /// <summary>
    /// Always refreshes the option buttons, but refreshes the movement buttons only while
    /// GpsPositionManager.InLocation is true. Outside the location, the movement highlights keep
    /// their previous sprites.
    /// </summary>
    public void PickAutomaticMovement()
    {
        PickOptions();
        if (GpsPositionManager.InLocation)
        {
            PickMovement();
        }
    }

    public void PickMovement()
    {
        foreach (PickupButtonActivator pickupObject in PickupMovementArray)
        {
            setActive(pickupObject, pickupObject.Value.text == pickupObject.DestinationValue.text);
        }
    }

    public void PickOptions()
    {
        foreach (PickupButtonActivator pickupObject in PickupLanguageArray)
        {
            setActive(pickupObject, pickupObject.Value.text == pickupObject.DestinationValue.text);
        }
        foreach (PickupButtonActivator pickupObject in PickupQualityArray)
        {
            setActive(pickupObject, pickupObject.Value.text == pickupObject.DestinationValue.text);
        }
        foreach (PickupButtonActivator pickupObject in PickupLookingArray)
        {
            setActive(pickupObject, pickupObject.Value.text == pickupObject.DestinationValue.text);
        }
    }
    /// <summary>
    /// Each activator's GameObject needs an Image component, because only its sprite is replaced
    /// with the sprite from On or Off.
    /// </summary>
    public void setActive(PickupButtonActivator pickupObject, bool active)
    {
        if (active)
        {
            pickupObject.GetComponent<Image>().sprite = On.sprite;
        }
        else
        {
            pickupObject.GetComponent<Image>().sprite = Off.sprite;
        }
    }
}
