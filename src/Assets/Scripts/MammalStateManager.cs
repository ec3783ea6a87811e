/*
 * Builds a mammal's state objects at start, records where the animal began and starts it in the
 * animation state with its particle effect hidden.
 */
using UnityEngine;

public sealed class MammalStateManager : AnimalStateManager {
  void Start() {
    walkState = new AnimalWalkState();
    fleeState = new AnimalFleeState();
    returnState = new AnimalReturnState();
    animationState = new AnimalAnimationState();
    turnState = new AnimalTurnState();
    waitState = new AnimalWaitState();

    // Intial startup
    startPosition = animal.transform.position;
    meshRenderer = animal.GetComponent<MeshRenderer>();
    currentState = animationState;
    // Needs a ParticleSystem on the animal or a child: GetComponentInChildren returns null
    // otherwise, and this line throws.
    particle = animal.GetComponentInChildren<ParticleSystem>().gameObject;
    particle.SetActive(false);
  }
}
