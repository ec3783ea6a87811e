/*
 * Holds an Essence reference behind a plain get/set property.
 */
using UnityEngine;

public sealed class EssenceApplier : MonoBehaviour
{
    private Essence _essence;

    public Essence essence { get => _essence; set => _essence = value; }
}
