/*
 * Keeps a static list of every enabled rail. Each rail exposes the vertex path of its PathCreator
 * and two grind UltEvents.
 */
using UnityEngine;
using UltEvents;
using System.Collections.Generic;
using PathCreation;

[RequireComponent(typeof(PathCreator))]
public sealed class Rail : MonoBehaviour
{
    public static List<Rail> rails = new List<Rail>();

    public UltEvent onGrindStart;
    public UltEvent onGrindEnd;

    private PathCreator pathCreator;

    public VertexPath path { get => pathCreator.path; }

    /// <summary>
    /// Awake runs before the first OnEnable, so the path is available once the rail is listed.
    /// </summary>
    private void Awake() => pathCreator = GetComponent<PathCreator>();

    private void OnEnable() => rails.Add(this);
    private void OnDisable() => rails.Remove(this);
}
