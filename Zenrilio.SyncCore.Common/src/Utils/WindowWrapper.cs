using System;
using System.Windows.Forms;

namespace Zenrilio.SyncCore.Common.Utils
{
    /// <summary>
    /// Owner wrapper. Used when calling showdialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowWrapper" /> class.
        /// </summary>
        /// <param name="handle">
        /// The handle to wrap.
        /// </param>
        public WindowWrapper(IntPtr handle)
        {
            // The handle is stored as given and is not checked for zero.
            this.Handle = handle;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the handle the window associated with the handle.
        /// See <see cref="IWin32Window.Handle" />.
        /// </summary>
        public IntPtr Handle { get; protected set; }

        #endregion
    }
}
