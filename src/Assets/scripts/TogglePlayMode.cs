using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Master object for play and edit mode. Will toggle the state of the game.
/// When finishing a level, will toggle to the next scene.
/// </summary>
public class TogglePlayMode : MonoBehaviour
{
    public GameObject playButton;
    public GameObject editButton;

    public int finished = 0;
    public int tofinish = 0;
    public string nextScene;

    void Awake() 
    {
        // Starts in edit mode by broadcasting OnStopPlay.
        ToggleEdit();
    }

    public void TogglePlay()
    {
        // reset counters
        finished = 0;
        tofinish = 0;

        editButton.SetActive(true);
        playButton.SetActive(false);
        GameObject.FindGameObjectWithTag("Grid").BroadcastMessage("OnStartPlay", SendMessageOptions.DontRequireReceiver);   
    }

    public void ToggleEdit()
    {
        editButton.SetActive(false);
        playButton.SetActive(true);
        GameObject.FindGameObjectWithTag("Grid").BroadcastMessage("OnStopPlay", SendMessageOptions.DontRequireReceiver); 
    }

    public void OneFinishedSuccess()
    {
        finished++;
        // Exact equality, so successes past tofinish do not end the level again. Both buttons hide
        // for the two-second wait.
        if (tofinish == finished)
        {
            editButton.SetActive(false);
            playButton.SetActive(false);
            StartCoroutine(EndOfLevel());
        }
    }

    public int WillSpawn(int total)
    {
        // Returns the running total after adding.
        return tofinish+= total;
    }

    IEnumerator EndOfLevel()
    {
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene(nextScene);
    }
}
