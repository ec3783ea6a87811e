using System;
using UnityEngine;

// One board of ActivateBretter with the ball that rolls on it.
[Serializable]
public sealed class BretterContext
{
    public Animator animator;
    public BretterKugel kugel;
    public Animator kugelAnimator;
}
