using UnityEngine;

/// <summary>
/// A goal, when reached by a character it is destroyed, and the play mode will update its goal counter
/// </summary>
public class EndPoint : MonoBehaviour
{
    public void OnEndPoint(Character character)
    {
        GameObject gameObject = GameObject.FindGameObjectWithTag("GameController");
        if (gameObject!=null)
        {
            TogglePlayMode tpm =  gameObject.GetComponent<TogglePlayMode>();
            if (tpm!=null)
            {
                tpm.OneFinishedSuccess();
            }
        }
        Destroy(character.gameObject);
    }
}
