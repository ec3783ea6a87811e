/*
 * Opens the assigned menu, blocks player control and unlocks the cursor, so the menu can take
 * input.
 */
using UnityEngine;

public sealed class MenuEnter : MonoBehaviour
{
    [SerializeField] private AbstractMenu Menu;

    public void EnterMenu()
    {
        Menu.gameObject.SetActive(true);
        PlayerInfo.blocked = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
