using System;
using System.Windows.Forms;

namespace Vsip.EclipseIntegrate
{
    /// <summary>
    /// Helpers shared by the add-in's windows.
    /// </summary>
    internal static class Global
    {
        /// <summary>
        /// Shows the wait cursor from construction until it is disposed, then restores the cursor
        /// that was showing before.
        /// </summary>
        internal class WaitCursor : IDisposable
        {
            private Cursor m_OldCursor;

            public WaitCursor()
            {
                m_OldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }

            public void Dispose()
            {
                Cursor.Current = m_OldCursor;
            }
        }
    }
}
