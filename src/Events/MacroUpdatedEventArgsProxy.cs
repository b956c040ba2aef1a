/*
 * Wraps the native data for one event, and its release hook has nothing of its own to free.
 * Dispose calls that hook and then always passes the same disposing flag on to the base class.
 */
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Events;
using Autodesk.Revit.Proxy.DB.Structure;

using Autodesk.Revit.Proxy.Exceptions;

using System.Runtime.InteropServices;
using static Autodesk.Revit.InternalStaticConverters;

namespace Autodesk.Revit.Proxy.UI.Events
{
    /// <summary>
    /// Provides data for the MacroKeyUpdate event.
    /// </summary>
    /// <remarks>
    /// QSR_INFO: IsValueType:false
    /// </remarks>
    internal class MacroUpdatedEventArgsProxy : RevitAPISingleEventArgsProxy
    {
        private void Finalize()
        {
            // Finalize passes true here, while Finalise passes false.
            ReleaseUnmanagedResources(true);
        }

        private void Finalise()
        {
            ReleaseUnmanagedResources(false);
        }

        /// <summary>
        /// This hook is empty here. An override's release work runs inside Dispose, before the base
        /// class cleans up.
        /// </summary>
        internal virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The try/finally makes base.Dispose run even if an overriding release step
                // throws.
                try
                {
                    ReleaseUnmanagedResources(disposing: true);
                }
                finally
                {
                    base.Dispose(disposing: true);
                }
            }
            else
            {
                try
                {
                    ReleaseUnmanagedResources(disposing: false);
                }
                finally
                {
                    // The finalising path still reaches the base class, but with disposing set to
                    // false.
                    base.Dispose(disposing: false);
                }
            }
        }

    }

}
