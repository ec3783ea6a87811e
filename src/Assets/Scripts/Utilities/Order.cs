/// <summary>
/// Four ordered or random sequencing choices, including random start and no repeats.
/// </summary>
public enum Order
{
    OrderedFromStart,
    OrderedRandomStart,
    Random,
    RandomNoRepeat
}
