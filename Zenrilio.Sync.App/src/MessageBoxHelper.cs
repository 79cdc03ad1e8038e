/*
 * Shows a message box owned by the desktop window handle and leaves text direction to
 * RtlAwareMessageBox. That class takes right-to-left layout from the owner when the owner is a
 * Control, and otherwise from the current UI culture.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Zenrilio.SyncCore.Common.Utils;

    public static class MessageBoxHelper
    {
        public static DialogResult ShowOnTop(
           [Localizable(true)] string text,
           [Localizable(true)] string caption,
           MessageBoxButtons buttons,
           MessageBoxIcon icon)
        {
            var desktopWindow = NativeMethods.GetDesktopWindow();
            // Without a desktop window (outside Windows) the box has no owner.
            var windowWrapper = desktopWindow == IntPtr.Zero ? null : new WindowWrapper(desktopWindow);

            return RtlAwareMessageBox.Show(windowWrapper, text, caption, buttons, icon);
        }

        /// <summary>
        /// Same as the overload above but with a chosen default button. The argument order matches
        /// the RtlAwareMessageBox overload that takes the default button before the icon.
        /// </summary>
        public static DialogResult ShowOnTop(
            [Localizable(true)] string text,
            [Localizable(true)] string caption,
            MessageBoxButtons buttons,
            MessageBoxDefaultButton defaultButton,
            MessageBoxIcon icon)
        {
            var desktopWindow = NativeMethods.GetDesktopWindow();
            // Without a desktop window (outside Windows) the box has no owner.
            var windowWrapper = desktopWindow == IntPtr.Zero ? null : new WindowWrapper(desktopWindow);

            return RtlAwareMessageBox.Show(windowWrapper, text, caption, buttons, defaultButton, icon);
        }
    }
}
