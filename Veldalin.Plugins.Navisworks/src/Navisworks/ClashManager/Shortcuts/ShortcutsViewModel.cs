/*
 * Supplies the fixed list of shortcut descriptions shown in the shortcuts dialog. The constructor
 * fills ShortcutList once with key text and a description. The entries are display strings only
 * and register no keys.
 */
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager.Shortcuts
{
    public class ShortcutsViewModel
    {
        /// <summary>
        /// The setter is public, but the dialog reads the list once at construction, so replacing
        /// it or adding to it later does not update the view.
        /// </summary>
        public List<KeyboardShortcut> ShortcutList { get; set; }

        public ShortcutsViewModel()
        {
            ShortcutList = new List<KeyboardShortcut>();
            PopulateShortcutList();
        }
        
        
        /// <summary>
        /// The order of the Add calls is the order shown. Key strings join keys with plus signs,
        /// and entries like S+1 name an ordinary key held together with another key rather than a
        /// standard modifier.
        /// </summary>
        private void PopulateShortcutList()
        {
            // Populate the shortcuts list with few entries
            ShortcutList.Add(new KeyboardShortcut() { Key = "Ctrl+Shift+H", Description = "Clash detective toggle hide other" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Ctrl+Shift+J", Description = "Clash detective toggle dim other" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Ctrl+Shift+K", Description = "Clash detective toggle highlight all" });
            // The S+n and Z+1 texts match the hooks ShortcutsPlugin registers, where 1 covers both
            // the top-row and numeric-keypad key.
            ShortcutList.Add(new KeyboardShortcut() { Key = "S+1", Description = "Set current clash(es) to Approved" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "S+2", Description = "Set current clash(es) to Reviewed" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "S+3", Description = "Set current clash(es) to Active" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "S+4", Description = "Set current clash(es) to New" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Z+1", Description = "Apply Quick Filter for current clash status and assignment" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+D", Description = "Open Distill" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+H", Description = "Open Heatmap" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+O", Description = "Open Orient" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Shift+S", Description = "Take a screenshot while in Orient" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Shift+H", Description = "Show and hide hidden models while in Orient" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Shift+Esc", Description = "Exit Orient" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+S", Description = "Open Settings" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+E", Description = "Open dwfx Export Sets" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+A", Description = "Open About" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+I", Description = "Isolate selected clash" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+M", Description = "Isolate selected model item(s)" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+K", Description = "Open Keyboard Shortcuts" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+R", Description = "Rename selected clashes, opens the Rename dialog" });
            ShortcutList.Add(new KeyboardShortcut() { Key = "Alt+V", Description = "Open Viewpoints" });
            
        }
    }
    
    /// <summary>
    /// Plain display record; Key is free text, not a System.Windows.Input.Key value.
    /// </summary>
    public class KeyboardShortcut
    {
        public string Key { get; set; }
        public string Description { get; set; }
    }
}
