/*
 * Lazy iterator extensions: GetIndexes yields only positions 0, 1, 2 and so on, while Enumerated
 * wraps each element with its position in an IndexerPair.
 */
using System.Collections;
using System.Collections.Generic;

public static class IEnumerableExtension
{
	public static IEnumerable<int> GetIndexes(this IEnumerable enumerable)
	{
		int index = 0;
        foreach (var item in enumerable)
        {
            // Post-increment yields the current count before advancing, so a three-item sequence
            // gives 0, 1, 2.
            yield return index++;
        }
	}

    public static IEnumerable<IndexerPair<T>> Enumerated<T>(this IEnumerable<T> enumerable)
    {
		int index = 0;
        foreach (var item in enumerable)
        {
            var pair = new IndexerPair<T>();
            pair.index = index++;
            pair.item = item;
             yield return pair;
        }
    }

    public struct IndexerPair<T>
    {
        public T item;
        public int index;
    }
}
