/*
 * A system-wide hotkey bound to a window: the constructor registers the key with Windows
 * (RegisterHotKey on the window's handle) and hooks the window's message loop; every WM_HOTKEY
 * with this hotkey's id raises OnHotKey. Registration fails when another program holds the same
 * combination, and the constructor then throws. Dispose unregisters the key and removes the hook.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Pelrovel.im.RegisterHotKey
{
    public class HotKey : IDisposable
    {
        [Flags]
        public enum KeyFlags
        {
            MOD_None = 0x0,
            MOD_ALT = 0x1,
            MOD_CONTROL = 0x2,
            MOD_SHIFT = 0x4
        }

        private const int WM_HOTKEY = 0x0312;
        private static int _lastId;

        private readonly IntPtr _handle;
        private readonly int _id;
        private HwndSource _source;
        private bool _disposed;

        public event Action OnHotKey;

        public HotKey(Window window, KeyFlags control, Keys key)
        {
            _handle = new WindowInteropHelper(window).EnsureHandle();
            _id = Interlocked.Increment(ref _lastId);
            if (!RegisterHotKey(_handle, _id, (uint)control, (uint)(key & Keys.KeyCode)))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            _source = HwndSource.FromHwnd(_handle);
            _source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && wParam.ToInt32() == _id)
            {
                var onHotKey = OnHotKey;
                if (onHotKey != null)
                {
                    onHotKey();
                }
                handled = true;
            }
            return IntPtr.Zero;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            UnregisterHotKey(_handle, _id);
            if (_source != null)
            {
                _source.RemoveHook(WndProc);
                _source = null;
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
