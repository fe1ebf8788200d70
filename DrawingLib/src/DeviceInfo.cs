/*
 * Classifies the input behind the current mouse message by reading the extra-info value that
 * user32 attaches to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace DrawingLib
{
    public static class DeviceInfo
    {
        public enum UserInputDevice
        {
            Mouse,
            Pen,
            Touch
        }

        [DllImport("user32.dll")]
        private static extern uint GetMessageExtraInfo();

        public static UserInputDevice GetMouseEventSource()
        {
            // Example: extra 0xFF515780 keeps 0xFF515700 under the mask, which matches the
            // signature, and bit 0x80 is set, so the result is Touch. 0xFF515700 would give Pen,
            // and 0x00000000 would give Mouse.
            const uint signatureMask = 0xFFFFFF00;
            const uint idFromMouse = 0xFF515700;
            uint extra = GetMessageExtraInfo();
            if ((extra & signatureMask) != idFromMouse)
            {
                return UserInputDevice.Mouse;
            }

            if ((extra & 0x00000080) != 0x00000080)
            {
                return UserInputDevice.Pen;
            }

            return UserInputDevice.Touch;
        }

        public static bool IsTouchEvent()
        {
            // Checks only the signature, so it returns true for pen and touch input alike.
            const uint signatureMask = 0xFFFFFF00;
            const uint idFromMouse = 0xFF515700;
            return (GetMessageExtraInfo() & signatureMask) == idFromMouse;
        }

        /// <summary>
        /// Each helper makes its own GetMessageExtraInfo call, so it reflects whichever message is
        /// being handled when it runs.
        /// </summary>
        public static bool IsPen()
        {
            return GetMouseEventSource() == UserInputDevice.Pen;
        }

        public static bool IsTouch()
        {
            return GetMouseEventSource() == UserInputDevice.Touch;
        }

        public static bool IsMouse()
        {
            return GetMouseEventSource() == UserInputDevice.Mouse;
        }
    }
}
