/*
 * Installs one Windows low-level keyboard hook, shared through a lazy singleton, when the first
 * combination is registered, and removes it when the last one is unregistered. Each key event goes
 * through HookCallback, which tracks the held keys in a set and runs the matching actions. Hook
 * returns the id that UnHook takes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    internal static class KeyboardUtils
    {
        /// <summary>
        /// Key combinations watched across the application through a Windows low-level keyboard hook: a combination's
        /// action runs when its last key goes down while the others are held.
        /// </summary>
        internal sealed class GlobalKeyboardHook
        {
            /// <summary>
            /// Hook type and message codes of the Windows API.
            /// </summary>
            private const int WH_KEYBOARD_LL = 13;
            private const int WM_KEYDOWN = 0x0100;
            private const int WM_KEYUP = 0x0101;
            private const int WM_SYSKEYDOWN = 0x0104;
            private const int WM_SYSKEYUP = 0x0105;

            /// <summary>
            /// Lazy creates the instance on the first use of Instance.
            /// </summary>
            private static readonly Lazy<GlobalKeyboardHook> _instance = new(() => new GlobalKeyboardHook());

            /// <summary>
            /// Maps each id to its combination; the key list is a copy, so later changes to the
            /// caller's list are not seen.
            /// </summary>
            private readonly Dictionary<int, (List<Key> Keys, Action Action)> _hooks = new();
            /// <summary>
            /// Keys seen going down and not yet up, in any application, since the hook was set.
            /// </summary>
            private readonly HashSet<Key> _pressed = new();
            // Kept in a field so the garbage collector does not free the delegate Windows calls.
            private readonly LowLevelKeyboardProc _proc;
            private IntPtr _hookHandle = IntPtr.Zero;
            /// <summary>
            /// Ids start at 1 and are never reused, so -1 can never be a valid id.
            /// </summary>
            private int _nextId;

            private GlobalKeyboardHook() => _proc = HookCallback;

            private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

            public static GlobalKeyboardHook Instance => _instance.Value;

            /// <summary>Watches the combination (modifiers first, main key last); -1 with the reason when the hook cannot be set.</summary>
            public int Hook(List<Key> keys, Action action, out string errorMessage)
            {
                errorMessage = null;

                // Only the first registration, or the first after all were removed, installs the
                // hook; thread id 0 makes it watch every thread.
                if (_hookHandle == IntPtr.Zero)
                {
                    // The main module's handle is passed as the hook's module; the module object
                    // is disposed when the method ends.
                    using var module = Process.GetCurrentProcess().MainModule;
                    _hookHandle = SetWindowsHookEx(WH_KEYBOARD_LL, _proc, GetModuleHandle(module.ModuleName), 0);
                    if (_hookHandle == IntPtr.Zero)
                    {
                        errorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                        return -1;
                    }
                }

                // Reached only once the hook exists, so a failed install uses up no id.
                var id = ++_nextId;
                _hooks[id] = (keys.ToList(), action);
                return id;
            }

            /// <summary>Stops watching the combination; the hook itself goes once nothing is watched.</summary>
            public void UnHook(int id)
            {
                // An unknown id removes nothing, but the hook is still released if nothing is
                // left.
                _hooks.Remove(id);

                if (_hooks.Count == 0 && _hookHandle != IntPtr.Zero)
                {
                    UnhookWindowsHookEx(_hookHandle);
                    _hookHandle = IntPtr.Zero;
                }
            }

            private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
            {
                // Under the Windows hook contract, negative codes go straight to the next hook
                // untouched.
                if (nCode >= 0)
                {
                    // The first field of the structure lParam points to is the virtual-key code.
                    var key = KeyInterop.KeyFromVirtualKey(Marshal.ReadInt32(lParam));
                    var message = wParam.ToInt32();

                    if (message == WM_KEYDOWN || message == WM_SYSKEYDOWN)
                    {
                        // Auto-repeat of a held key does not run the action again.
                        if (_pressed.Add(key))
                        {
                            // Loops over a copy, so an action may hook or unhook without breaking
                            // the loop. For example, with Ctrl and Shift held, D going down runs a
                            // Ctrl+Shift+D action; pressing D and then Ctrl does not run a Ctrl+D
                            // action, because D is not the last key.
                            foreach (var (keys, action) in _hooks.Values.ToList())
                            {
                                if (keys.Last() == key && keys.All(_pressed.Contains))
                                {
                                    action();
                                }
                            }
                        }
                    }
                    else if (message == WM_KEYUP || message == WM_SYSKEYUP)
                    {
                        // Key-ups whose key-down was never seen are harmless here.
                        _pressed.Remove(key);
                    }
                }

                // Every event is passed on, so the hook never swallows keys meant for this or
                // other applications.
                return CallNextHookEx(_hookHandle, nCode, wParam, lParam);
            }

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

            [DllImport("user32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool UnhookWindowsHookEx(IntPtr hhk);

            [DllImport("user32.dll")]
            private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern IntPtr GetModuleHandle(string lpModuleName);
        }
    }
}
