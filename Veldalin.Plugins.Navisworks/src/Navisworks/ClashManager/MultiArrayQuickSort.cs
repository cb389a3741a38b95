/*
 * Sorts a numeric key array ascending in place and applies each swap to five parallel arrays, so
 * the entries at one index in all six arrays stay together as a row. The public entry sorts the
 * whole range; the private overload partitions around the last element and recurses on both sides,
 * skipping the pivot, which is already in its final slot. Every parallel array must be at least as
 * long as values, or a swap throws. The sort is not stable: rows with equal keys can change their
 * relative order.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager
{
        /// <summary>
        /// Helper class from https://www.geeksforgeeks.org/quick-sort-for-array-of-pointers-multiple-functions-sorting/
        /// </summary>
        class MultiArrayQuickSort
        {
                /// <summary>
                /// Sorts the values array; every change made to it is
                /// made to the other arrays as well.
                /// </summary>
                public static void MultiArrayQuicksort(double[] values, double[] array1, Autodesk.Navisworks.Api.BoundingBox3D[] array2, double[] array3, string[] array4, Autodesk.Navisworks.Api.ModelItem[] array5)
                {
                        // An empty values array gives high -1, so nothing happens.
                        MultiArrayQuicksort(values, array1, array2,array3, array4, array5, 0, values.Length - 1);
                }

                private static void MultiArrayQuicksort(double[] values, double[] array1, Autodesk.Navisworks.Api.BoundingBox3D[] array2, double[] array3, string[] array4, Autodesk.Navisworks.Api.ModelItem[] array5, int low, int high)
                {
                        // Ranges of zero or one element are already sorted.
                        if (low < high)
                        {
                                int partition = MultiArrayPartition(values, array1, array2, array3, array4, array5, low, high);

                                //now calling same function after excluding pivot from previous partition.
                                MultiArrayQuicksort(values, array1, array2, array3, array4, array5, low, partition - 1);
                                MultiArrayQuicksort(values, array1, array2, array3, array4, array5, partition + 1, high);
                        }
                }

                private static int MultiArrayPartition(double[] values, double[] array1, Autodesk.Navisworks.Api.BoundingBox3D[] array2, double[] array3, string[] array4, Autodesk.Navisworks.Api.ModelItem[] array5, int low, int high)
                {
                        // Lomuto scheme with the last element as pivot; keys equal to it stay on
                        // the right. Example: [3,1,2] with pivot 2: only 1 is smaller and swaps to
                        // index 0, giving [1,3,2]. The final swap puts 2 at index 1, giving
                        // [1,2,3], and the method returns 1.
                        double pivot = values[high];
                        // index of smaller element 
                        int i = low - 1;
                        for (int j = low; j < high; j++)
                        {
                                // If current element is smaller than the pivot 
                                if (values[j] < pivot)
                                {
                                        i++; // increment index of smaller element 

                                        // The same i,j swap on every array keeps rows aligned;
                                        // leaving out any one array would scramble its pairing
                                        // with the keys.
                                        Swap(values, i, j);
                                        Swap(array1, i, j);
                                        Swap(array2, i, j);
                                        Swap(array3, i, j);
                                        Swap(array4, i, j);
                                        Swap(array5, i, j);
                                }
                        }
                        // Moves the pivot to just after the smaller elements, which is its sorted
                        // position.
                        Swap(values, i + 1, high);
                        Swap(array1, i + 1, high);
                        Swap(array2, i + 1, high);
                        Swap(array3, i + 1, high);
                        Swap(array4, i + 1, high);
                        Swap(array5, i + 1, high);
                        return i + 1;
                }
                
                private static void Swap<T>(T[] array, int i, int j)
                {
                        var oldI = array[i];
                        array[i] = array[j];
                        array[j] = oldI;
                }
        }
}
