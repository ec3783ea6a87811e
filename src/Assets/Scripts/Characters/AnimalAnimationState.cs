/// <summary>
/// Idle-animation state. On entry it picks a random idle material for the side the animal faces and
/// starts AnimatingTime. Once the animation flag clears, it chooses the next state.
/// </summary>
public sealed class AnimalAnimationState : AnimalStates {
    #region Methods
    public sealed override void EnterState(AnimalStateManager animal) {
        int rand = UnityEngine.Random.Range(0, animal.idleLeft.Length);
        if (animal.isLeft)
            animal.meshRenderer.material = animal.idleLeft[rand];
        else
            animal.meshRenderer.material = animal.idleRight[rand];
        animal.StartCoroutine(AnimatingTime(animal));
    }

    public sealed override void UpdateState(AnimalStateManager animal) {
        if (!animal.animation) {
            // The integer Range excludes 3, so 0 (walk) has a one-in-three chance.
            int rand = UnityEngine.Random.Range(0, 3);
            if (rand == 0)
                animal.SwitchState(animal.walkState);
            else
                animal.SwitchState(animal.animationState);
        }
    }
    #endregion
}
