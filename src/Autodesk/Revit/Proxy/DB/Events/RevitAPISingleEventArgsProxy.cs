using System;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.Proxy.DB.Events
{
    /// <summary>
    /// Base of the event-data wrappers; it holds no native state of its own.
    /// </summary>
    internal class RevitAPISingleEventArgsProxy : IDisposable
    {
        /// <summary>
        /// Derived classes release their own resources first and reach this in finally.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Nothing is left for a finalizer to release.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
