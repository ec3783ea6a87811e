/*
 * Serializable integer span given as a start and a count.
 */
using System;

[Serializable]
public struct IntRange
{
    public int start;
    public int count;
}
