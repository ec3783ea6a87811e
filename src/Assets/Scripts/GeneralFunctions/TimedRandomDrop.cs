/// <summary>
/// On each Hit, picks one drop by weighted chance and invokes its action with the count of drops
/// still allowed. After maxRepetitions drops, onFailDrop fires instead until resetDuration seconds
/// have passed since the last drop. Start sums the weights that Hit relies on.
/// </summary>
[UnityEngine.DisallowMultipleComponent]
public sealed class TimedRandomDrop : EntityPart {
    #region Definitions
    [System.Serializable] private sealed class CountEvent : UltEvents.UltEvent<uint> {}

    [System.Serializable] private sealed class Drop {
        public float probability = 1f;
        public CountEvent action;
    }
    #endregion

    #region Fields
    #pragma warning disable CS0649
    [UnityEngine.SerializeField] private uint maxRepetitions = 2u;
    [UnityEngine.SerializeField] private float resetDuration = 180f;
    [UnityEngine.SerializeField] private UltEvents.UltEvent onFailDrop;
    [UnityEngine.SerializeField] private Drop[] drops;
    #pragma warning restore CS0649
    /// <summary>
    /// lastHitTime starts at negative infinity so the first hit always resets the count.
    /// </summary>
    private float lastHitTime = float.NegativeInfinity, totalProbability;
    private uint repetitions = 0u;
    #endregion

    #region Methods
    private void Start() {
        foreach(Drop drop in drops)
            totalProbability += drop.probability;
    }

    public void Hit() {
        if (UnityEngine.Time.fixedTime - lastHitTime > resetDuration)
            repetitions = 0u;
        if (repetitions >= maxRepetitions) {
            onFailDrop.Invoke();
            return;
        }
        float currentProbability = 0f;
        // Weighted pick: with weights 1 and 3, a roll below 1 picks the first drop and a roll from
        // 1 to 4 picks the second.
        float random = UnityEngine.Random.Range(0f, totalProbability);
        foreach (Drop drop in drops) {
            currentProbability += drop.probability;
            if (random < currentProbability) {
                // Passes the remaining allowance including this drop, for example 2 on the first
                // of 2 repetitions.
                drop.action.Invoke(maxRepetitions - repetitions);
                break;
            }
        }
        ++repetitions;
        lastHitTime = UnityEngine.Time.fixedTime;
    }
    #endregion
}
