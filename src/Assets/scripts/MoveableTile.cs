/*
 * Lets the player drag a tile, rotate it with a click that doesn't move, and drop it onto a nearby
 * FreeTile. If no free one is near, it returns to the pose it had in Awake. OnMouseDown frees the
 * tile underneath and snaps the rotation to a quarter turn. Update makes the tile follow the
 * cursor and highlights the FreeTile below it. OnMouseUp rotates on a short click and then claims
 * a tile. The playing flag, set by OnStartPlay and cleared by OnStopPlay, blocks all of this. With
 * moveParentTransform set, the parent transform moves and rotates instead.
 */
using UnityEngine;

/// <summary>
/// A tile the player can move from toolbox to playfield.
/// On release it will snap to the closest FreeTile if any.
/// Will not move after entering play mode.
/// It can be rotated by a single click.
/// </summary>
public class MoveableTile : MonoBehaviour
{
    public SpriteRenderer shape;
    public Color mouseOverColor;
    public bool moveParentTransform;
    /// <summary>
    /// Pose captured in Awake. A drop onto no tile or an occupied tile restores it.
    /// </summary>
    private Vector2 initialPosition;
    private Quaternion initialRotation;

    bool dragging = false;
    bool playing = false;

    /// <summary>
    /// The four snap rotations about z, which OnMouseDown rounds the current rotation to.
    /// </summary>
    static Quaternion UP = Quaternion.AngleAxis(90, Vector3.forward);
    static Quaternion RIGHT = Quaternion.AngleAxis(0, Vector3.forward);
    static Quaternion DOWN = Quaternion.AngleAxis(-90, Vector3.forward);
    static Quaternion LEFT = Quaternion.AngleAxis(180, Vector3.forward);

    Collider2D editModeCollider = null;

    /// <summary>
    /// FreeTile highlighted in the last frame. Update clears it at the start of every frame before
    /// searching again.
    /// </summary>
    FreeTile hovertile = null;

    Vector3 dragStartPoint;

    void Awake() 
    {
        Transform t = moveParentTransform ? transform.parent : transform;
        initialPosition = t.position;
        initialRotation = t.rotation;
    }

    void OnMouseEnter() 
    {
        if (enabled && !playing)
            shape.color = mouseOverColor;
    }

    void OnMouseExit() 
    {
        if (dragging)
            return;
        
        shape.color = new Color(1,1,1,0);
    }

    void OnMouseDown()
    {
        // free current tile 
        if (playing)
            return;

        FreeTile tile = FindTile();
        if (tile != null)
        {
            tile.occupied = false;
        }
        
        dragging = true;
        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Point one unit along the camera ray. OnMouseUp takes a point the same way to tell a
        // click from a drag.
        dragStartPoint = r.GetPoint(1);

        Transform t = moveParentTransform ? transform.parent : transform;
        float UPt =Quaternion.Angle(UP, t.rotation);
        float RIGHTt = Quaternion.Angle(RIGHT, t.rotation);
        float DOWNt = Quaternion.Angle(DOWN, t.rotation);
        float LEFTt = Quaternion.Angle(LEFT, t.rotation);
        
        // Tested in the order UP, RIGHT, DOWN; anything else falls to LEFT. For example, 100
        // degrees is 10 from UP and snaps there.
        if (UPt < 45)
        {
            t.rotation = UP;
        }
        else if (RIGHTt < 45)
        {
            t.rotation = RIGHT;
        }
        else if (DOWNt < 45)
        {
            t.rotation = DOWN;
        }
        else
        {
            t.rotation = LEFT;
        }
    }

    void OnMouseUp()
    {
        if (playing)
            return;

        if (dragging) 
        {
            dragging = false;

            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 mousepos = r.GetPoint(1);
            float mousedistance = Vector3.Distance(mousepos, dragStartPoint);
            // A release within 0.2 units of the press point counts as a click.
            if (mousedistance < 0.2f) 
            {
                // interpreting as a "press"
                Transform t = moveParentTransform ? transform.parent : transform;
                // if mouse dont move, its a click! rotate
                t.rotation = DOWN * transform.rotation;
            }

            OccupyTile();
        }
    }

    // Will return the first tile closer than 0.75 on both axes
    FreeTile FindTile() 
    {
        // Returns the first match in the order FindGameObjectsWithTag gives, not the nearest. For
        // example, an offset of (0.5, 0.7) matches, but (0.8, 0) does not.
        GameObject[] tiles = GameObject.FindGameObjectsWithTag("Tile");
        Transform t = moveParentTransform ? transform.parent : transform;
        foreach (GameObject tile in tiles)
        {
            Vector3 v = tile.transform.position - t.position;
            if (Mathf.Abs(v.x) < 0.75f && Mathf.Abs(v.y) < 0.75f)
            {
                return tile.GetComponent<FreeTile>();
            }
        }
        return null;
    }

    void OccupyTile() 
    {
        FreeTile ft = FindTile();
        Transform t = moveParentTransform ? transform.parent : transform;
        // An occupied or missing tile sends the tile back to its Awake position and rotation,
        // which also undoes any click rotation.
        if (ft == null || ft.occupied) 
        {
            // on this case, just go back to where i started!
            t.position = initialPosition;
            t.rotation = initialRotation;
        }
        else 
        {
            // fit in
            t.position = ft.transform.position;
            // Other tiles are rejected here until this one is picked up again, which clears the
            // flag in OnMouseDown.
            ft.occupied = true;
        }
    }

    void Update() 
    {
        if (hovertile != null)
        {
            hovertile.Highlight(false);
            hovertile = null;
        }

        if (playing)
            return;

        if (dragging)
        {
            Transform t = moveParentTransform ? transform.parent : transform;
            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 mousePos = r.GetPoint(1);
            // Only x and y follow the cursor; the tile's own z is kept.
            mousePos.z = t.position.z;
            t.position = mousePos;

            hovertile = FindTile();
            if (hovertile != null)
            {
                hovertile.Highlight(true);
            }
        }
    }

    void OnStartPlay() 
    {
        playing = true;
    }

    void OnStopPlay() 
    {
        playing = false;
    }
}
