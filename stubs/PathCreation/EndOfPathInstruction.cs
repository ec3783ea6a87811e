// Stand-in for PathCreation's EndOfPathInstruction (what a distance past the path's end means): written from the callers in src/.
namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop,
        Reverse,
        Stop
    }
}
