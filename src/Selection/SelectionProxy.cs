using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Events;
using Autodesk.Revit.Proxy.DB.Structure;

using Autodesk.Revit.Proxy.Exceptions;

using System;
using System.Runtime.InteropServices;
using static Autodesk.Revit.InternalStaticConverters;

namespace Autodesk.Revit.Proxy.UI.Selection
{
    /// <summary>
    /// Modification Scope represents the actual implicit and explicit procedures to be performed at the end of a transaction, 
    ///  on element modification.
    /// </summary>
    /// <remarks>
    /// QSR_INFO: IsValueType:false
    /// </remarks>
    internal class SelectionProxy : IDisposable
    {
        /// <summary>
        /// Weak reference to a native object owned elsewhere; consulted only when m_pOwnedObject is
        /// null.
        /// </summary>
        protected readonly SelectionWeakRef m_wpRefObject;

        /// <summary>
        /// Native object this wrapper owns and must free; null when it only borrows through the
        /// weak reference or after release.
        /// </summary>
        protected unsafe ModScope* m_pOwnedObject;

        /// <summary>
        /// Wraps a native object; the wrapper owns and frees it when ownsObject is true, and
        /// otherwise only borrows it from the application.
        /// </summary>
        internal unsafe SelectionProxy(ModScope* pObject, [MarshalAs(UnmanagedType.U1)] bool ownsObject)
        {
            // The weak reference is made either way: Dispose releases it, and IsValidObject falls
            // back to it once the owned pointer is cleared.
            m_wpRefObject = new SelectionWeakRef(pObject);
            if (ownsObject)
            {
                m_pOwnedObject = pObject;
            }
            GC.KeepAlive(this);
        }

        private void Finalize()
        {
            ReleaseUnmanagedResources(true);
        }

        private void Finalise()
        {
            ReleaseUnmanagedResources(false);
        }

        /// <summary>
        /// Frees the owned native object at most once, since the pointer is cleared afterwards.
        /// When disposing is true it is freed at once; otherwise it goes to the hospice if one
        /// exists, or is freed here unless the process is exiting without at-exit handlers.
        /// </summary>
        internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ModScope* pOwnedObject = m_pOwnedObject;
            if (pOwnedObject != null)
            {
                if (disposing)
                {
                    APIModScope_realDispose(pOwnedObject);
                    delete(pOwnedObject, 112uL);
                }
                else
                {
                    // On the finalizer path the object goes to the hospice so it can be freed
                    // later rather than here.
                    if (gcHospiceGet() != null)
                    {
                        gcHospiceAdd(gcHospiceGet(), (IntPtr)m_pOwnedObject);
                    }
                    else if (!exitWithoutAtExitGet())
                    {
                        APIModScope_realDispose(pOwnedObject);
                        delete(pOwnedObject, 112uL);
                    }
                }
                // Clearing the pointer makes later calls no-ops and makes IsValidObject fall back
                // to the weak reference.
                m_pOwnedObject = null;
            }
        }

        /// <summary>
        /// True if object is valid; false if it is invalid due to Undo, Redo etc.
        /// </summary>
        public unsafe bool IsValidObject
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // An owned pointer counts as valid outright; only a borrowed object is checked
                // through the weak reference.
                bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
                // Keeps this wrapper reachable until the check completes, so finalization cannot
                // free the native object meanwhile.
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Returns the owned pointer, else the weak reference's target; throws
        /// InvalidObjectExceptionProxy when both are null.
        /// </summary>
        protected unsafe ModScope* getValidObject()
        {
            ModScope* pOwnedObject = m_pOwnedObject;
            ModScope* ptr = pOwnedObject != null ? pOwnedObject : m_wpRefObject.getValidPtr();
            if (ptr == null)
            {
                throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship\\2025_px64\\Source\\Revit\\RevitUIAPI\\gensrc\\APIModScopeProxy.cpp", 145, "Autodesk::Revit::Proxy::UI::Selection::SelectionProxy::getValidObject"), "Cannot access disposed object of type ModScope.");
            }
            GC.KeepAlive(this);
            return ptr;
        }

        internal unsafe ModScope* getNativeObjectAsModScope()
        {
            return getValidObject();
        }

        /// <summary>
        /// The weak reference is released in finally so it is freed even if releasing the owned
        /// object throws.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseUnmanagedResources(disposing: true);
                }
                finally
                {
                    m_wpRefObject.Dispose();
                }
            }
            else
            {
                ReleaseUnmanagedResources(disposing: false);
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // The native object is already released, so the finalizer must not run a second
            // release.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

    }

}
