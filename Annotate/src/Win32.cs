using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Annotate
{
   public static class Win32
   {
      private const int GWL_EXSTYLE = -20;
      private const int WS_EX_TRANSPARENT = 0x20;
      private const uint GW_HWNDNEXT = 2;
      private const uint KEYEVENTF_KEYUP = 2;

      [DllImport("user32.dll")]
      private static extern int GetWindowLong(IntPtr hwnd, int index);

      [DllImport("user32.dll")]
      private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

      [DllImport("user32.dll")]
      private static extern IntPtr GetWindow(IntPtr hwnd, uint cmd);

      [DllImport("user32.dll")]
      private static extern bool IsWindowVisible(IntPtr hwnd);

      [DllImport("user32.dll")]
      private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId);

      [DllImport("user32.dll")]
      private static extern bool SetForegroundWindow(IntPtr hwnd);

      [DllImport("user32.dll")]
      private static extern void keybd_event(byte vk, byte scan, uint flags, UIntPtr extraInfo);

      /// <summary>
      /// With WS_EX_TRANSPARENT the window lets mouse, pen and touch input through to the windows
      /// below it.
      /// </summary>
      public static void SetWindowExTransparent(IntPtr hwnd)
      {
         SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_TRANSPARENT);
      }

      public static void RemoveWindowExTransparent(IntPtr hwnd)
      {
         SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) & ~WS_EX_TRANSPARENT);
      }

      /// <summary>
      /// The first visible window below hwnd in the Z-order that belongs to another process is
      /// brought to the foreground and gets the key pressed and released.
      /// </summary>
      public static void SendKeyToWindowBelow(IntPtr hwnd, byte virtualKey)
      {
         var ownProcess = (uint) Process.GetCurrentProcess().Id;

         while ((hwnd = GetWindow(hwnd, GW_HWNDNEXT)) != IntPtr.Zero)
         {
            GetWindowThreadProcessId(hwnd, out var process);

            if (process != ownProcess && IsWindowVisible(hwnd))
            {
               SetForegroundWindow(hwnd);
               keybd_event(virtualKey, 0, 0, UIntPtr.Zero);
               keybd_event(virtualKey, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
               return;
            }
         }
      }
   }
}
