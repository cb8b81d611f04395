/*
 * Picks items at random with integer weights by repeating each key in a flat list as many times as
 * its weight, then choosing a uniform random entry. For weights {a: 3, b: 1} the list is a,a,a,b,
 * so a comes out about three times in four. A zero or negative weight adds no copies.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using TopDownEditor;

namespace TopDownEditor
{
    public class WeightedChoice<T>
    {
        public List<T> List;

        public WeightedChoice(Dictionary<T, int> weighting)
        {
            List = new List<T>();
            foreach (var pair in weighting)
            {
                for (int i = 0; i < pair.Value; i++)
                {
                    List.Add(pair.Key);
                }
            }
        }

        public T Choose()
        {
            return List.GetRandomItem();
        }
    }
}
