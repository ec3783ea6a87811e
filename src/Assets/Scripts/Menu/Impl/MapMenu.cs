/*
 * Acts as a menu that shows the map UI while it is enabled and hides it when it is disabled. It
 * forwards grab, movement, mouse position and zoom input to the MapControls singleton.
 */
using MapMinimap;
using UnityEngine;

public sealed class MapMenu : AbstractMenu
{
    private void OnEnable()
    {
        MapManager.self.mapUI.Show(true);
    }

    private void OnDisable()
    {
        MapManager.self.mapUI.Hide(true);
    }

    public sealed override bool Press()
    {
        MapControls.self.grab = true;
        return true;
    }

    public sealed override bool Release()
    {
        MapControls.self.grab = false;
        return true;
    }

    /// <summary>
    /// A true value lets MenuUpdater's exit-pad input close every open menu from the map.
    /// </summary>
    public override bool exitPad => true;

    public sealed override void Move(Vector2 movement)
    {
        MapControls.self.Move(movement);
    }

    public sealed override void Mouse(Vector2 mouse)
    {
        MapControls.self.mouse = mouse;
    }

    public sealed override void Zoom(float zoom)
    {
        MapControls.self.zoom = zoom;
    }
}
