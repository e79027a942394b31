using System;

namespace DrateNor
{
    /// <summary>
    /// Provide a WindowHandle class that wraps 
    /// an unmanaged IntPtr handle.
    /// </summary>
    public class WindowHandle : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Create a simple WindowHandle wrapper 
        /// around the given IntPtr.
        /// </summary>
        public WindowHandle(IntPtr h)
        {
            // The handle is stored as given and never checked, so the wrapper can be passed as an
            // IWin32Window owner, for example to Show or ShowDialog.
            Handle = h;
        }

        /// <summary>
        /// Provide the value of the unmanaged window 
        /// handle wrapped around by a WindowHandle object.
        /// </summary>
        public IntPtr Handle { get; }
    }
}
