/*
 * Links a component to the Entity above it; if none exists, adds one to the nearest DynamicBody's
 * object or to this object, so IsFriend has an entity.
 */
using UnityEngine;

public abstract class EntityPart : MonoBehaviour
{
    protected Entity entity;

    protected void Awake()
    {
        entity = GetComponentInParent<Entity>();

        if (entity)
            return;
        
        GameObject target = GetComponentInParent<DynamicBody>() ? GetComponentInParent<DynamicBody>().gameObject : gameObject;
        entity = target.AddComponent<Entity>();
    }
    protected bool IsFriend(EntityPart part)
    {
        return entity && entity.IsFriend(part.entity);
    }
}
