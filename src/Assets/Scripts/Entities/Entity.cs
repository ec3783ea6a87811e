/*
 * Gives scene objects a team for friend checks and a set of damage and targeting hooks, which are
 * empty here and overridden by subclasses.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class Entity : MonoBehaviour
{
    public Entity _team;
    public GameObject team
    {
        get
        {
            // An explicit _team hands the lookup to that entity. Otherwise the nearest Entity
            // among the ancestors decides, and a root entity's team is its own GameObject. For
            // example, a child entity under root A gets A's GameObject.
            if (_team)
                return _team.team;
            Transform parent = transform.parent;
            if (!parent)
                return gameObject;
            Entity parentEntity = parent.GetComponentInParent<Entity>();
            return parentEntity ? parentEntity.team : gameObject;
        }
    }
    protected Transform _myTransform;
    protected void Awake()
    {
        _myTransform = transform;
    }
    public bool IsFriend(Entity entity) => team == entity.team;
    public virtual void Damage(Entity attacker, Attacker.Data data){ }
    public virtual bool detectable => false;
    public virtual OffsetTransform center => new OffsetTransform(_myTransform);
    public virtual void OnTarget(Player player){ }
    public virtual void OnUntarget(Player player){ }
    protected static void Destroy(GameObject gameObject)
    {
        Transform parent = gameObject.transform;
        
        // Before the object is destroyed, Players found under it are moved to its parent so they
        // survive. GetComponentsInChildren skips inactive objects by default.
        foreach (Player player in gameObject.GetComponentsInChildren<Player>())
        {
            if (player.gameObject != gameObject)
                player.gameObject.transform.SetParent(parent.parent);
        }
        
        Object.Destroy(gameObject);
    }
}
