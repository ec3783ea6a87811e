/*
 * Breaks apart when the player stays in its trigger. A collapsing pillar counts down five frames,
 * then destroys itself and spawns a random number of debris pieces stacked upward. While the
 * player is inside, their vertical velocity is zeroed.
 */
using UnityEngine;

public sealed class Pillar : MonoBehaviour
{
    [SerializeField] private GameObject[] debris;
    [SerializeField] private int debrismin, debrismax;
    [SerializeField] private bool collapsing;
    [SerializeField] private float rotation;
    private int timer;
    private bool trigger;
    
    void Awake()
    {
        // timer counts frames, not seconds, once trigger is set.
        timer = 5;
        if(collapsing){GetComponent<MeshCollider>().enabled = false;}
    }

    void Update()
    {
        if(trigger)
        {
            timer--;
        }
        
        if(timer <= 0)
        {
            Destroy(gameObject);
            for (int i = 0; i < Random.Range(debrismin, debrismax); i++)
            {
                // Each piece sits 2.5 units above the previous one, starting one unit below the
                // pillar, with a random tilt around x between minus and plus rotation.
                Instantiate(debris[Random.Range(0,debris.Length)], new Vector3(transform.position.x, transform.position.y - 1 + i * 2.5f, transform.position.z), Quaternion.Euler(Random.Range(-rotation, rotation), 0, 0));            
            }
        }
    }
    private void OnTriggerStay(Collider col)
    {
        if(!PlayerInfo.IsPlayer(col.GetComponentInParent<Entity>() as Player))
        {
            return;
        }
        if(collapsing){
            trigger = true;
            Vector3 velocity = col.gameObject.GetComponent<Rigidbody>().velocity;
            velocity.y = 0;
            col.gameObject.GetComponent<Rigidbody>().velocity = velocity;
        }
    }

}
