/*
 * Swaps the sprite on this object's Image among three assigned sprites as the pointer enters,
 * leaves, presses and releases. Each method looks up the Image again on every call.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom button for mouse over and click
/// </summary>
public class Button : MonoBehaviour
{
    public Sprite buttonBase;
    public Sprite buttonHover;
    public Sprite buttonDown;
    public void MouseEnter()
    {
        Image image = GetComponent<Image>();
        image.sprite = buttonHover;
    }

    public void MouseExit()
    {
        Image image = GetComponent<Image>();
        image.sprite = buttonBase;
    }

    public void MouseDown()
    {
        Image image = GetComponent<Image>();
        image.sprite = buttonDown;
    }

    /// <summary>
    /// Releasing shows the hover sprite rather than the base one; only MouseExit restores the base
    /// sprite.
    /// </summary>
    public void MouseUp()
    {
        Image image = GetComponent<Image>();
        image.sprite = buttonHover;
    }

    void Update()
    {

    }
}
