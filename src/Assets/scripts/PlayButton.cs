using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The play button, when play mode is going to be toggled.
/// </summary>
public class PlayButton : MonoBehaviour
{
    /// <summary>
    /// Enters play mode as the scene starts. This needs an object tagged Grid.
    /// </summary>
    void Start() 
    {
        //put into playmode
        GameObject.FindGameObjectWithTag("Grid").BroadcastMessage("OnStartPlay", SendMessageOptions.DontRequireReceiver);   
    }
    public void OnClick()
    {

        SceneManager.LoadScene(nextScene);   
    }

    public string nextScene;
}
