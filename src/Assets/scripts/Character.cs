/*
 * Physics-driven character that splashes when it lands on the floor and plays a knock-out pulse on
 * hard hits elsewhere. When an entry trigger hands it a pipe, it turns its physics off and the
 * pipe moves it through SetPosition until ExitPipe. ExitPipe either turns physics back on or
 * passes the character to the pipe's EndPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A moving character. it can travel into pipes.
/// </summary>
public class Character : MonoBehaviour, ITravelAble
{
    public bool isObstacle = false;
    public float kolimit = 5f;

    public Sprite sprite_alive;
    public Sprite sprite_ko;

    /// <summary>
    /// Floor contact destroys the character with a splash. Any other contact harder than kolimit
    /// sets the ko animator flag.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision) 
    {
        if (collision.collider.gameObject.CompareTag("Floor")) 
        {
            // Obstacles survive soft floor landings. With kolimit 5, an impact of 3 is ignored,
            // while 6 still splashes. Non-obstacles splash at any speed.
            if (isObstacle && collision.relativeVelocity.magnitude < kolimit) 
            {
                // ignore collision
                return;
            }

            Instantiate(splashPrefab, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        else 
        {
            if (collision.relativeVelocity.magnitude > kolimit)
            {
                anim.SetBool("ko", true);
                StartCoroutine(ResetKO());
            }
        }
    }

    /// <summary>
    /// Clears the ko flag one frame later, so the Animator sees a one-frame pulse.
    /// </summary>
    IEnumerator ResetKO()
    {
        yield return null;
        anim.SetBool("ko", false);
    }

    public void ToggleKoOn()
    {
        GetComponent<SpriteRenderer>().sprite = sprite_ko;
    }
    public void ToggleKoOff()
    {
        GetComponent<SpriteRenderer>().sprite = sprite_alive;
    }

    public void EnterPipe(Pipe pipe)
    {
        if (isObstacle) 
        {
            // obstacle, do not enter
            return;
        }

        // With physics off, the pipe's coroutine alone positions the character.
        GetComponent<Rigidbody2D>().simulated = false;
        pipe.Travel(this);
    }

    public void ExitPipe(Pipe pipe)
    {
        // A pipe with an EndPoint hands the character to it instead of restoring physics.
        EndPoint e = pipe.GetComponent<EndPoint>();
        if (e == null)
        {
            GetComponent<Rigidbody2D>().simulated = true;
        }
        else
        {
            e.OnEndPoint(this);
        }
        
    }

    public Vector2 GetPosition()
    {
        return transform.position;
    }
    public void SetPosition(Vector2 pos)
    {
        // Keeps the current z, so travel only changes x and y.
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    public Transform splashPrefab;
    public Animator anim;

    void OnStopPlay() 
    {
        // destroy on exiting play mode
        Destroy(gameObject);
    }
}
