/*
 * Registers global keyboard shortcuts when the Navisworks input plugin loads and removes them when
 * it unloads. Each shortcut is expanded through Modifiers.GenerateCombinations into every
 * left/right modifier variant and every listed main key. Each variant is hooked separately with
 * GlobalKeyboardHook, and its id is kept in _keyboardHookIds. The actions toggle Clash Detective
 * display options or set the status of the clash results selected in the results tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Clash;

namespace Veldalin.Plugins.Navisworks.ClashManager.Shortcuts;

[Plugin("Veldalin.Plugins.Navisworks.Shortcuts", "DORDENO")]
public class ShortcutsPlugin : InputPlugin
{
    /// <summary>
    /// Holds the ids from every Hook call; OnUnloading releases exactly these.
    /// </summary>
    private readonly List<int> _keyboardHookIds = new();

    protected override void OnLoaded()
    {
        // Ctrl+Shift+H becomes four hooks, one for each pairing of LeftShift/RightShift with
        // LeftCtrl/RightCtrl, each ending in H.
        AddHookForKey(Key.H, 
            ToggleHideOther, 
            new[] { Modifiers.Shift, Modifiers.Ctrl });
        AddHookForKey(Key.J, 
            ToggleDimOther, 
            new[] { Modifiers.Shift, Modifiers.Ctrl });
        AddHookForKey(Key.K, 
            ToggleHighlightAll, 
            new[] { Modifiers.Shift, Modifiers.Ctrl });
        
        // S then 1 registers two hooks, S+D1 and S+NumPad1. The same number keys are reused below
        // with Z, which makes a distinct combination.
        AddHookForKey(new[] {Key.D1, Key.NumPad1}, 
            () => ChangeClashStatus(ClashResultStatus.Approved), 
            new []{new []{Key.S}});
        AddHookForKey(new[] {Key.D2, Key.NumPad2}, 
            () => ChangeClashStatus(ClashResultStatus.Reviewed), 
            new []{new []{Key.S}});
        AddHookForKey(new[] {Key.D3, Key.NumPad3}, 
            () => ChangeClashStatus(ClashResultStatus.Active), 
            new []{new []{Key.S}});
        AddHookForKey(new[] {Key.D4, Key.NumPad4}, 
            () => ChangeClashStatus(ClashResultStatus.New), 
            new []{new []{Key.S}});
            
        AddHookForKey(new []{ Key.D1, Key.NumPad1},
            SetAssignmentAndStatusFilter, 
            new []{new []{Key.Z}}
        );
    }

    private void SetAssignmentAndStatusFilter()
    {
    }

    /// <summary>
    /// Fans out over the main keys, giving each key its own full set of modifier combinations.
    /// </summary>
    private void AddHookForKey(Key[] keys, Action func, Key[][] modifiers)
    {
        foreach (var key in keys)
        {
            AddHookForKey(key, func, modifiers);
        }
    }

    private void AddHookForKey(Key key, Action func, Key[][] modifiers)
    {
        var modifierCombos =
            Modifiers.GenerateCombinations<Key>(
                modifiers);

        foreach (var modifierCombo in modifierCombos)
        {
            // Appending the main key last changes only this combination, because each list from
            // GenerateCombinations is a separate copy.
            modifierCombo.Add(key);
            
            _keyboardHookIds.Add(KeyboardUtils.GlobalKeyboardHook.Instance.Hook(
                modifierCombo, 
                func, 
                out var errorMessage));
        }
    }

    protected override void OnUnloading()
    {
        foreach (var hookId in _keyboardHookIds)
        {
            KeyboardUtils.GlobalKeyboardHook.Instance.UnHook(hookId);
        }
    }

    /// <summary>
    /// Each toggle flips one flag on the Clash Detective display options and does nothing when
    /// GetDisplayOptionsVMInstance returns null.
    /// </summary>
    private void ToggleDimOther()
    {
        var vm = ClashDetective.GetDisplayOptionsVMInstance();
        if (vm is null)
        {
            return;
        }

        vm.IsolationDimOther = !vm.IsolationDimOther;
    }

    private void ToggleHideOther()
    {
        var vm = ClashDetective.GetDisplayOptionsVMInstance();
        if (vm is null)
        {
            return;
        }

        vm.IsolationHideOther = !vm.IsolationHideOther;

    }

    private void ToggleHighlightAll()
    {
        var vm = ClashDetective.GetDisplayOptionsVMInstance();
        if (vm is null)
        {
            return;
        }

        vm.HighlightAll = !vm.HighlightAll;
    }

    /// <summary>
    /// Maps every selected results-tab item to its API clash result and edits all of them inside
    /// one document transaction. Any exception is logged rather than rethrown, so a failing
    /// keypress does not propagate out of the hook callback.
    /// </summary>
    private void ChangeClashStatus(ClashResultStatus status)
    {
        try
        {
            var clashVM = ClashDockPane.Resolve<ResultsTabVM>();
            var clashes = clashVM.SelectedItems
                .Select(x => (x as ClashIssueVM).ApiItem as IClashResult)
                .ToList();
            
            var document = Application.ActiveDocument;
            var clash = document.GetClash();
            using (document.BeginTransaction("Changing clash statuses"))
            {
                foreach (var clashResult in clashes)
                {
                    // Use service if possible before model query
                    var clashService = ClashDockPane.Resolve<ClashService>();
                    // ClashService is resolved again for each result. When it is null, the edit
                    // goes through the document's TestsData instead.
                    if (clashService is not null)
                    {
                        clashService.TestsEditResultStatus(clashResult, status, clashVM.UIService.CurrentUsername);
                    }
                    else
                    {
                        clash.TestsData.TestsEditResultStatus(clashResult, status, clashVM.UIService.CurrentUsername);
                    }
                }
            }
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e, "Failed to change clash status.");
        }
    }

    private void AssignCurrentClash()
    {
    }
}
