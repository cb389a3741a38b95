/*
 * Holds left/right key pairs and a recursive generator that picks one key from each group to
 * produce every ordered combination. ShortcutsPlugin uses it to hook each physical variant of a
 * shortcut.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Veldalin.Plugins.Navisworks.ClashManager.Shortcuts;

internal class Modifiers
{
    public static readonly Key[] Alt = { Key.LeftAlt, Key.RightAlt };
    public static readonly Key[] Shift = { Key.LeftShift, Key.RightShift };
    public static readonly Key[] Ctrl = { Key.LeftCtrl, Key.RightCtrl };
    public static readonly Key[] Num1 = { Key.D1, Key.NumPad1 };
    
    /// <summary>
    /// Builds a depth-first Cartesian product. For the Shift and Ctrl pairs it yields four lists in
    /// order: LeftShift+LeftCtrl, LeftShift+RightCtrl, RightShift+LeftCtrl, RightShift+RightCtrl.
    /// An empty outer array yields one empty list, and an empty inner array yields none.
    /// </summary>
    public static List<List<T>> GenerateCombinations<T>(T[][] arrays, int depth = 0, List<T> currentCombination = null)
    {
        var result = new List<List<T>>();

        // Initialize currentCombination if it's null
        if (currentCombination == null)
        {
            currentCombination = new List<T>();
        }

        if (depth == arrays.Length)
        {
            // Add a copy of the current combination to the result list
            result.Add(new List<T>(currentCombination));
            return result;
        }

        foreach (var value in arrays[depth])
        {
            currentCombination.Add(value);
            result.AddRange(GenerateCombinations(arrays, depth + 1, currentCombination));
            currentCombination.RemoveAt(currentCombination.Count - 1);
        }

        return result;
    }
}
