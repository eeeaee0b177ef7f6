/*
 * Returns the items of a list in random order, giving each item once per pass and then shuffling a
 * fresh copy for the next pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShuffledRandomizer<T>
{
    List<T> possibleOptions;
    List<T> currentList;

    public ShuffledRandomizer(List<T> optionsList)
    {
       possibleOptions = optionsList;

       Shuffle();
    }

    void Shuffle()
    {
        // Shuffling picks a random remaining element at a time from a copy, so the caller's list
        // keeps its order.
        List<T> shuffledOptions = new List<T>(possibleOptions);

        currentList = new List<T>();
        
        while (shuffledOptions.Count > 0)
        {
            int index = Random.Range(0, shuffledOptions.Count);
            currentList.Add(shuffledOptions[index]);
            shuffledOptions.RemoveAt(index);
        }
    }

    public T GetNextItem()
    {
        // If the options list is empty, the new pass is empty too, and currentList[0] throws.
        if(currentList.Count < 1)
        {
            Shuffle();
        }

        T returnItem = currentList[0];
        currentList.RemoveAt(0);

        return returnItem;
    }
}
