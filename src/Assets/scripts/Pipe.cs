using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for a Travel-able pipe
/// </summary>
public class Pipe : MonoBehaviour
{
    public void Travel(ITravelAble t)
    {
        // Started by name, so the string StopCoroutine in OnStopPlay can stop it.
        StartCoroutine("TravelCo", t);
    }

    public virtual IEnumerator TravelCo(ITravelAble t)
    {
        yield return null;
    }

    void OnStopPlay()
    {
        StopCoroutine("TravelCo");
    }
}
