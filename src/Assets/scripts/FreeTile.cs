using UnityEngine;

/// <summary>
/// A tile where other tiles can be placed into
/// </summary>
public class FreeTile : MonoBehaviour
{
    public bool occupied;
    public SpriteRenderer indicator;
    public Color greenColor;
    public Color redColor;

    //called by an object dragged over this tile
    public void Highlight(bool highlight) 
    {
        if (!highlight) 
        {
            // Fully transparent white hides the indicator without disabling the renderer.
            indicator.color = new Color(1,1,1,0);
        }
        else
        {
            // Red marks a drop that MoveableTile would reject and send back to its start pose.
            if (occupied)
            {
                indicator.color = redColor;
            }
            else
            {
                indicator.color = greenColor;
            }
        }
    }
}
