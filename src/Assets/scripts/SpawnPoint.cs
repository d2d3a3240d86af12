/*
 * On OnStartPlay, runs a coroutine that first adds the number of scheduled spawns to
 * TogglePlayMode's total. It then instantiates each SpawnThing's prefab at this position once its
 * time has passed, under altParent or else the CharactersLayer object. With restartAfter above
 * zero the schedule repeats after that delay; OnStopPlay stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World point where things spawn. Can have parameters
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public float restartAfter = 0f;    

    IEnumerator Spawn()
    {
        GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
        if (gameController!=null)
        {
            TogglePlayMode tpm =  gameController.GetComponent<TogglePlayMode>();
            if (tpm!=null)
            {
                tpm.WillSpawn(spawning.Count);
            }
        }

        // Reset
        bool[] spawned = new bool[spawning.Count];
        int count = 0;
        float startTime = Time.time;
        while (count < spawning.Count) 
        {
            float timeSinceStart = Time.time-startTime;
            for (int i=0; i < spawning.Count; i++) 
            {
                if (!spawned[i]) 
                {
                    // The check is strict and runs once per frame. Times 0 and 1.5 spawn on the
                    // first frame after the start and once elapsed time passes 1.5, respectively.
                    if (spawning[i].time < timeSinceStart)
                    {
                        spawned[i] = true;
                        count++;
                        Instantiate(spawning[i].prefab, transform.position, Quaternion.identity, 
                            altParent != null ? altParent : GameObject.FindGameObjectWithTag("CharactersLayer").transform);
                    }
                }                
            }

            yield return null;
        }

        if (restartAfter>0)
        {
            yield return new WaitForSeconds(restartAfter);
            // Restarting by name lets StopCoroutine("Spawn") in OnStopPlay stop the new run too.
            // Each run calls WillSpawn again.
            StartCoroutine("Spawn");
        }
    }

    void OnStartPlay()
    {
        StartCoroutine("Spawn");
    }

    void OnStopPlay()
    {
        StopCoroutine("Spawn");
    }
    
    public List<SpawnThing> spawning;
    public Transform altParent;
}

/// <summary>
/// Delay in seconds after the run starts, and the prefab to create; serializable so the list shows
/// in the Inspector.
/// </summary>
[System.Serializable]
public struct SpawnThing
{
    public float time;
    public GameObject prefab;
}
