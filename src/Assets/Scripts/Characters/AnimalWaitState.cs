/// <summary>
/// Wait state with empty enter and update handlers, so it does nothing each frame.
/// </summary>
public sealed class AnimalWaitState : AnimalStates {
    #region Methods
    public sealed override void EnterState(AnimalStateManager animal) {}

    public sealed override void UpdateState(AnimalStateManager animal) {}
    #endregion
}
