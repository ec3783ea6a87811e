/*
 * On Awake, scales the object uniformly by a random factor between minsize and maxsize and gives
 * it a random yaw in whole degrees from -180 to 179.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class Directionrandomizer : MonoBehaviour
{



    [SerializeField] private float minsize;
    [SerializeField] private float maxsize;




    void Awake()
    {
        transform.localScale *= Random.Range(minsize, maxsize);




        transform.rotation = Quaternion.Euler(0 , Random.Range(-180, 180),0);






    }





}
