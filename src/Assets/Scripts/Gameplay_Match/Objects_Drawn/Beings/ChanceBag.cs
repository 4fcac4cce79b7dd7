using System.Collections.Generic;

// A bag of weighted choices: RandomPair draws one with probability weight / total weight.
public class ChanceBag<T>
{
    readonly List<ChanceBagPair<T>> m_pairs = new List<ChanceBagPair<T>>();

    public bool HasElements { get { return m_pairs.Count > 0; } }
    public int Count { get { return m_pairs.Count; } }

    public ChanceBagPair<T> Add(T item, float weight)
    {
        var pair = new ChanceBagPair<T>(item, weight);
        m_pairs.Add(pair);
        return pair;
    }

    public bool Remove(ChanceBagPair<T> pair)
    {
        return m_pairs.Remove(pair);
    }

    public ChanceBagPair<T> RandomPair()
    {
        if (m_pairs.Count == 0) return null;
        float total = 0f;
        foreach (var p in m_pairs) total += p.Weight > 0f ? p.Weight : 0f;
        if (total <= 0f) return m_pairs[UnityEngine.Random.Range(0, m_pairs.Count)];
        float roll = UnityEngine.Random.value * total;
        foreach (var p in m_pairs)
        {
            if (p.Weight <= 0f) continue;
            if (roll < p.Weight) return p;
            roll -= p.Weight;
        }
        return m_pairs[m_pairs.Count - 1];
    }

    public T Random()
    {
        var pair = RandomPair();
        return pair != null ? pair.Item : default(T);
    }
}
