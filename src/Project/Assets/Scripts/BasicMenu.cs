/*
 * Declares a sealed menu type that inherits all its behaviour from AbstractMenu and adds nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
public sealed class BasicMenu : AbstractMenu
{
    }
