/*
 * Loads the scene at build index 1 when the submit input is pressed, ignoring its release.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
public sealed class BackToTitle : MonoBehaviour
{
    public void OnSubmit(InputValue value)
    {
        if (!value.isPressed)
        {
            return;
        }
        SceneManager.LoadScene(1);
    }
}
