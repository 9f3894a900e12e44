// Stand-in for Selectionator (weighted random selection for Unity): Selector.Single picks one item with a
// probability proportional to its SelectionWeight, drawn with UnityEngine.Random. The pivot (Mean: the mean
// weight of the items) and a bonus tilt the odds: with bonus b, an item lighter than the pivot has its weight
// moved toward the pivot by the fraction b (0..1), so rarer items come up more often.
using System.Collections.Generic;
using UnityEngine;

namespace Selectionator
{
    public interface ISelectable
    {
        float SelectionWeight { get; set; }
    }

    public enum SelectionPivot { Mean }

    // Which items take part in the draw: All of them.
    public enum SelectionRange { All }

    public class Selector
    {
        // Mean and All are the only pivot and range there are, so there is nothing to keep.
        public Selector(SelectionPivot pivot, SelectionRange range) { }

        public T Single<T>(IList<T> items, float bonus = 0f) where T : ISelectable
        {
            if (items == null || items.Count == 0) return default(T);

            float pivot = 0f;
            for (int i = 0; i < items.Count; i++) pivot += Mathf.Max(0f, items[i].SelectionWeight);
            pivot /= items.Count;

            float t = Mathf.Clamp01(bonus);
            var weights = new float[items.Count];
            float total = 0f;
            for (int i = 0; i < items.Count; i++)
            {
                float w = Mathf.Max(0f, items[i].SelectionWeight);
                if (w > 0f && w < pivot) w += (pivot - w) * t;
                weights[i] = w;
                total += w;
            }

            if (total <= 0f) return items[Random.Range(0, items.Count)];

            float pick = Random.Range(0f, total);
            for (int i = 0; i < items.Count; i++)
            {
                if (pick < weights[i]) return items[i];
                pick -= weights[i];
            }
            for (int i = items.Count - 1; i >= 0; i--)
                if (weights[i] > 0f) return items[i];
            return items[items.Count - 1];
        }
    }
}
