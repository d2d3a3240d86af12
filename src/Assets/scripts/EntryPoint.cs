using UnityEngine;

/// <summary>
/// The collider entry point for a pipe.
/// </summary>
public class EntryPoint : MonoBehaviour
{
    public Pipe pipe;

    void OnTriggerEnter2D(Collider2D collision) 
    {
        // Colliders whose object lacks ITravelAble are ignored.
        ITravelAble t = collision.gameObject.GetComponent<ITravelAble>();
        if (t!=null)
        {
            t.EnterPipe(pipe);
        }
    }
}
