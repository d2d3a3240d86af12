using UnityEngine;

/// <summary>
/// A goal, when reached by a character it is destroyed, and the play mode will update its goal counter
/// </summary>
public class EndPoint : MonoBehaviour
{
    /// <summary>
    /// Without a GameController holding TogglePlayMode, the character is still destroyed but not
    /// counted.
    /// </summary>
    public void OnEndPoint(Character character)
    {
        GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
        if (gameController!=null)
        {
            TogglePlayMode tpm =  gameController.GetComponent<TogglePlayMode>();
            if (tpm!=null)
            {
                tpm.OneFinishedSuccess();
            }
        }
        Destroy(character.gameObject);
    }
}
