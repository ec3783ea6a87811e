/*
 * Extension methods that step an index through maxIndex items according to an Order mode. Init
 * sets a random start for the random-start modes.
 */
using UnityEngine;

public static class OrderActions
{
    public static void Init(this Order order, ref int index, int maxIndex)
    {
        if (order == Order.OrderedRandomStart || order == Order.RandomNoRepeat)
            index = Random.Range(0, maxIndex);
    }
    public static void NextIndex(this Order order, ref int index, int maxIndex)
    {
        // With no items, -1 marks that there is no valid index.
        if(maxIndex <= 0)
        {
            index = -1;
            return;
        }
        
        // A single item always gives 0, whatever the mode.
        if(maxIndex == 1)
        {
            index = 0;
            return;
        }
        
        switch (order) {
            case Order.OrderedFromStart:
            case Order.OrderedRandomStart:
                // Wraps to 0 after the last item: with maxIndex 3, index 2 goes to 0.
                index = ++index; if (index == maxIndex) index = 0;
                break;
            case Order.Random:
                index = Random.Range(0, maxIndex);
                break;
            case Order.RandomNoRepeat:
                // Draws from one slot fewer and shifts draws at or above the current index up by
                // one, so the current index never repeats. With index 1 and maxIndex 3, a draw of
                // 0 or 1 becomes 0 or 2.
                int newIndex = Random.Range(0, maxIndex-1);
                index = newIndex < index ? newIndex : newIndex + 1;
                break;
        }
    }
}
