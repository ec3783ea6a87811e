public interface Stunnable {
    /// <summary>Stuns for time seconds; returns whether it took effect.</summary>
    bool Stun(float time);
    /// <summary>Stuns for time seconds, only while standing on the ground.</summary>
    void GroundStun(float time);
}
