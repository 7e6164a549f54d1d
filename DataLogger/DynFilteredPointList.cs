using System;
using System.Collections.Generic;

namespace ZedGraph
{
    /// <summary>
    /// A growable point list that keeps every point added and shows the ones between the bounds of
    /// the last FilterData, thinned to at most the given number of points. Points added after a
    /// filtering are shown at once, until the next filtering thins them too.
    /// </summary>
    public class DynFilteredPointList : IPointList
    {
        private List<double> xs = new List<double>();
        private List<double> ys = new List<double>();
        private List<int> shown = new List<int>();      // indexes into xs and ys
        private int minBoundIndex = -1;
        private int maxBoundIndex = -1;
        private int step = 1;                           // points in one thinned span
        private int filteredEnd;                        // first index that no filtering has seen
        private bool isApplyHighLowLogic;

        public bool IsApplyHighLowLogic
        {
            get { return isApplyHighLowLogic; }
            set { isApplyHighLowLogic = value; }
        }

        public List<double> UnFilteredX { get { return xs; } }

        public List<double> UnFilteredY { get { return ys; } }

        public int UnFilteredCount { get { return xs.Count; } }

        public int MinBoundIndex { get { return minBoundIndex; } }

        public int MaxBoundIndex { get { return maxBoundIndex; } }

        public int Count { get { return shown.Count; } }

        public PointPair this[int index]
        {
            get
            {
                int i = shown[index];
                return new PointPair(xs[i], ys[i]);
            }
        }

        /// <summary>
        /// Appends a point; X values must not decrease.
        /// </summary>
        public void Add(double x, double y)
        {
            xs.Add(x);
            ys.Add(y);
            shown.Add(xs.Count - 1);
        }

        public void Clear()
        {
            xs.Clear();
            ys.Clear();
            shown.Clear();
            minBoundIndex = maxBoundIndex = -1;
            step = 1;
            filteredEnd = 0;
        }

        /// <summary>
        /// Shows the points from min to max (and one more on each side, so the line reaches the
        /// edges), at most maxPoints of them. onlyFilterNewData keeps the last filtering and thins
        /// only the points added since, in the same spans.
        /// </summary>
        public void FilterData(double min, double max, int maxPoints, bool onlyFilterNewData)
        {
            if (xs.Count == 0)
            {
                shown.Clear();
                minBoundIndex = maxBoundIndex = -1;
                filteredEnd = 0;
                return;
            }

            int last = xs.BinarySearch(max);
            last = last < 0 ? ~last : last + 1;        // one past the last point not above max
            last = Math.Min(last, xs.Count - 1);

            if (onlyFilterNewData && minBoundIndex >= 0)
            {
                while (shown.Count > 0 && shown[shown.Count - 1] >= filteredEnd)
                    shown.RemoveAt(shown.Count - 1);
                addSpans(filteredEnd, last);
            }
            else
            {
                int first = xs.BinarySearch(min);
                first = first < 0 ? ~first : first;
                first = Math.Max(Math.Min(first, xs.Count - 1) - 1, 0);

                int count = last - first + 1;
                int spans = isApplyHighLowLogic ? maxPoints / 2 : maxPoints;
                step = spans > 0 && count > maxPoints ? (count + spans - 1) / spans : 1;
                minBoundIndex = first;
                shown.Clear();
                addSpans(first, last);
            }

            maxBoundIndex = Math.Max(last, minBoundIndex);
            filteredEnd = last + 1;
        }

        private void addSpans(int from, int to)
        {
            for (int start = from; start <= to; start += step)
            {
                int end = Math.Min(start + step - 1, to);
                if (step == 1 || !isApplyHighLowLogic)
                {
                    shown.Add(start);
                    continue;
                }

                int low = start, high = start;
                for (int i = start + 1; i <= end; i++)
                {
                    if (ys[i] < ys[low]) low = i;
                    if (ys[i] > ys[high]) high = i;
                }
                shown.Add(Math.Min(low, high));
                if (low != high)
                    shown.Add(Math.Max(low, high));
            }
        }

        public object Clone()
        {
            DynFilteredPointList copy = new DynFilteredPointList();
            copy.xs.AddRange(xs);
            copy.ys.AddRange(ys);
            copy.shown.AddRange(shown);
            copy.minBoundIndex = minBoundIndex;
            copy.maxBoundIndex = maxBoundIndex;
            copy.step = step;
            copy.filteredEnd = filteredEnd;
            copy.isApplyHighLowLogic = isApplyHighLowLogic;
            return copy;
        }
    }
}
