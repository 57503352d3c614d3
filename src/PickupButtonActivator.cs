/*
 * Swaps this object's own Image sprite between the sprites of two reference Images, On and Off,
 * according to the flag passed to setActive.
 */
using UnityEngine.UI;
using UnityEngine;

public class PickupButtonActivator : MonoBehaviour
{
    public Image On;
    public Image Off;
    public Text Value;
    public Text DestinationValue;

    private Image _image;
    private bool _active;

    // Start is called before the first frame update
    void Start()
    {
        // setActive relies on this cached Image, so it needs Start to have run first.
        _image = GetComponent<Image>();
    }

    public void tick()
    {

    }

    public void setActive (bool active)
    {
        this._active = active;

        if(this._active)
        {
            Debug.Log("Setted to On");
            // Only the sprite is copied from the reference Image.
            this._image.sprite = this.On.sprite;
        }
        else
        {
            Debug.Log("Setted to Off");
            this._image.sprite = this.Off.sprite;
        }
    }
}
