/*
 * Exposes a single public method that quits the running application.
 */
using UnityEngine;

public class CloseGamePrompt : MonoBehaviour
{
    public CloseGamePrompt ()
    {
    }

    public void CloseGame ()
    {
        Application.Quit();
    }
}
