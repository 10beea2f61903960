/*
 * Sorts a range of HartParamInfo entries in place with a quicksort that switches to heapsort after
 * 32 partitioning passes along one chain, which bounds the worst case at O(n log n). QuickSort
 * converts a start and a count into inclusive bounds. DepthLimitedQuickSort partitions around a
 * median-of-three pivot, recursing into the smaller side and looping on the larger. Heapsort and
 * DownHeap finish any range that is left when the limit reaches zero. Entries the comparer treats
 * as equal may change their relative order.
 */
using System.Collections.Generic;

namespace ProLink.DA.HART
{
    // Helper class to sort the HartParameters based on the priority
    internal class ComparisionSorter
    {
        public void QuickSort(ref HartParamInfo[] keys, int index, int length, IComparer<HartParamInfo> comparer)
        {
            // Example: index 2 and length 5 give the inclusive range 2..6.
            DepthLimitedQuickSort(keys, index, length + index - 1, comparer, 32);
        }

        private void DepthLimitedQuickSort(HartParamInfo[] keys, int left, int right,
            IComparer<HartParamInfo> comparer, int depthLimit)
        {
            while (depthLimit != 0)
            {
                int low = left;
                int high = right;
                int middle = low + ((high - low) >> 1);
                // These three swaps order the keys at low, middle and high, so the median sits at
                // middle and the two ends stop the scans below.
                SwapIfGreater(keys, comparer, low, middle);
                SwapIfGreater(keys, comparer, low, high);
                SwapIfGreater(keys, comparer, middle, high);
                HartParamInfo pivot = keys[middle];
                do
                {
                    while (comparer.Compare(keys[low], pivot) < 0)
                    {
                        low++;
                    }
                    while (comparer.Compare(pivot, keys[high]) < 0)
                    {
                        high--;
                    }
                    if (low > high)
                    {
                        break;
                    }
                    if (low < high)
                    {
                        HartParamInfo temp = keys[low];
                        keys[low] = keys[high];
                        keys[high] = temp;
                    }
                    low++;
                    high--;
                } while (low <= high);
                depthLimit--;
                // Recursing only into the smaller partition keeps the recursion depth logarithmic;
                // the larger partition is handled by the next loop pass.
                if ((high - left) <= (right - low))
                {
                    if (left < high)
                    {
                        DepthLimitedQuickSort(keys, left, high, comparer, depthLimit);
                    }
                    left = low;
                }
                else
                {
                    if (low < right)
                    {
                        DepthLimitedQuickSort(keys, low, right, comparer, depthLimit);
                    }
                    right = high;
                }
                if (left >= right)
                {
                    return;
                }
            }
            // Reached only when depthLimit hits zero; it heapsorts whatever range the loop still
            // holds.
            Heapsort(keys, left, right, comparer);
        }

        private void SwapIfGreater(HartParamInfo[] keys, IComparer<HartParamInfo> comparer, int a, int b)
        {
            if (a != b && comparer.Compare(keys[a], keys[b]) > 0)
            {
                HartParamInfo temp = keys[a];
                keys[a] = keys[b];
                keys[b] = temp;
            }
        }

        private void Heapsort(HartParamInfo[] keys, int lo, int hi, IComparer<HartParamInfo> comparer)
        {
            // Heap positions are 1-based: position i lives at keys[lo + i - 1], with children at
            // 2i and 2i+1. For lo 4, position 2 is keys[5], and its children are keys[7] and
            // keys[8].
            int n = hi - lo + 1;
            for (int i = n / 2; i >= 1; i--)
            {
                DownHeap(keys, i, n, lo, comparer);
            }
            for (int j = n; j > 1; j--)
            {
                // Moves the current maximum to the end of the shrinking heap, then restores the
                // heap over the remaining j - 1 positions.
                Swap(keys, lo, lo + j - 1);
                DownHeap(keys, 1, j - 1, lo, comparer);
            }
        }

        private void DownHeap(HartParamInfo[] keys, int i, int n, int lo, IComparer<HartParamInfo> comparer)
        {
            HartParamInfo value = keys[lo + i - 1];
            while (i <= (n / 2))
            {
                int index = 2 * i;
                if ((index < n) && (comparer.Compare(keys[(lo + index) - 1], keys[lo + index]) < 0))
                {
                    index++;
                }
                // Stops when the held value is not smaller than the larger child; otherwise that
                // child moves up and the hole moves down.
                if (comparer.Compare(value, keys[(lo + index) - 1]) >= 0)
                {
                    break;
                }
                keys[(lo + i) - 1] = keys[(lo + index) - 1];
                i = index;
            }
            keys[(lo + i) - 1] = value;
        }

        private void Swap(HartParamInfo[] a, int i, int j)
        {
            if (i != j)
            {
                HartParamInfo temp = a[i];
                a[i] = a[j];
                a[j] = temp;
            }
        }
    }
}
