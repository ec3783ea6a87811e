/*
 * Publishes itself in the static data during Awake so SnokkoGarbage can read the target, stand
 * colliders, animation anchor and timelines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public sealed class SnokkoMobil : MonoBehaviour
{
    public static SnokkoMobil data;

    public Transform target;

    public List<Collider> colliders;

    public Transform animationTransform;

    public PlayableDirector win;
    public PlayableDirector loose;

    private void Awake()
    {
        data = this;
    }
}
