/*
 * Assigns a given sprite to the Image referenced by this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconSetup: MonoBehaviour {

    public Image image;

    public void Setup(Sprite sprite)
    {
        this.image.sprite = sprite;
    }

}
