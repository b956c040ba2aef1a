/*
 * Owns a native UISaveAsOptions that the constructor creates, holding only a raw pointer with no
 * weak reference. A null pointer therefore means the object is disposed, and getValidObject throws
 * InvalidObjectExceptionProxy for any access after that. ReleaseUnmanagedResources deletes the
 * object directly when disposing. When finalising, it hands the object to a hospice if one exists,
 * or deletes it unless exitWithoutAtExitGet is true. In every case it then clears the pointer.
 */
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Events;
using Autodesk.Revit.Proxy.DB.Structure;

using Autodesk.Revit.Proxy.Exceptions;

using System;
using System.Runtime.InteropServices;
using static Autodesk.Revit.InternalStaticConverters;

namespace Autodesk.Revit.Proxy.UI
{
    /// <summary>
    /// The Options for controlling UI save operation.
    /// </summary>
    /// <remarks>
    /// QSR_INFO: IsValueType:false
    /// </remarks>
    internal class UISaveAsOptionsProxy : IDisposable
    {
        protected unsafe UISaveAsOptions* m_pOwnedObject;

        /// <summary>
        /// Constructs the default option settings.
        /// </summary>
        internal unsafe UISaveAsOptionsProxy()
        {
            // The wrapper always owns what this call returns, so there is no ownsObject flag.
            m_pOwnedObject = APIUISaveAsOptions_UISaveAsOptions();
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

        internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            UISaveAsOptions* pOwnedObject = m_pOwnedObject;
            if (pOwnedObject != null)
            {
                if (disposing)
                {
                    // Only delete is called here; no separate native dispose call runs first.
                    delete(pOwnedObject, 1uL);
                }
                else
                {
                    if (gcHospiceGet() != null)
                    {
                        // The pointer is handed to the hospice instead of being freed on the
                        // finalising path.
                        gcHospiceAdd(gcHospiceGet(), (IntPtr)m_pOwnedObject);
                    }
                    else if (!exitWithoutAtExitGet())
                    {
                        // This is skipped when exitWithoutAtExitGet returns true, so the object is
                        // then not freed here at all.
                        delete(m_pOwnedObject, 1uL);
                    }
                }
                // Clearing the pointer makes a repeated release do nothing and makes later
                // getValidObject calls throw.
                m_pOwnedObject = null;
            }
        }

        protected unsafe UISaveAsOptions* getValidObject()
        {
            UISaveAsOptions* ptr = m_pOwnedObject;
            // This is the only validity test: a pointer cleared by release counts as a disposed
            // object.
            if (ptr == null)
            {
                throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship\\2025_px64\\Source\\Revit\\RevitUIAPI\\gensrc\\APIUISaveAsOptionsProxy.cpp", 114, "Autodesk::Revit::Proxy::UI::UISaveAsOptionsProxy::getValidObject"), "Cannot access disposed object of type UISaveAsOptions.");
            }
            return ptr;
        }

        internal unsafe UISaveAsOptions* getNativeObjectAsUISaveAsOptions()
        {
            return getValidObject();
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // With no weak reference to release, both branches only free the owned object.
                ReleaseUnmanagedResources(disposing: true);
            }
            else
            {
                ReleaseUnmanagedResources(disposing: false);
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

    }

}
