/*
 * List whose indexer wraps indexes outside 0..Count-1 around the list, one Count per recursive
 * step.
 */
using System.Collections.Generic;

namespace AlleNex
{
    public class LoopList<T> : List<T>
    {
        public new T this[int index]
        {
            // With Count 3, index 7 goes to 4 then 1, and -4 goes to -1 then 2. An empty list, or
            // access through a List<T> reference, uses the base indexer, which throws.
            get => Count > 0 && index >= Count
                ? this[index - Count]
                : Count > 0 && index < 0
                    ? this[Count + index]
                    : base[index];
            set
            {
                if (Count > 0 && index >= Count)
                {
                    this[index - Count] = value;
                    return;
                }

                if (Count > 0 && index < 0)
                {
                    this[Count + index] = value;
                    return;
                }
                base[index] = value;
            }
        }
    }
}
