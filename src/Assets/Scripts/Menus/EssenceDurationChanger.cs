/*
 * On Start, passes the configured essence duration to the inventory instance.
 */
using UnityEngine;

public sealed class EssenceDurationChanger : MonoBehaviour {
    [SerializeField] private float essenceDuration = 0f;
    
    private void Start() {
        Inventory.self.SetEssenceDuration(essenceDuration);
    }
}
