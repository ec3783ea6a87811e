/// <summary>
/// Turn state whose enter and update handlers are both empty.
/// </summary>
public sealed class AnimalTurnState : AnimalStates {
    public sealed override void EnterState(AnimalStateManager animal) {}

    public sealed override void UpdateState(AnimalStateManager animal) {}
}
