/*
 * Wraps a native MacroManagerUI that the wrapper either owns or borrows. A weak reference to it is
 * always kept; the raw pointer is stored as well only when the wrapper owns the object.
 * getValidObject returns the owned pointer if there is one, otherwise the weak reference's target,
 * and throws InvalidObjectExceptionProxy when neither gives a pointer. ReleaseUnmanagedResources
 * frees the owned object at most once and clears the pointer. Dispose(true) then also releases the
 * weak reference.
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
    /// A API context for macro manager related operations.
    /// </summary>
    /// <remarks>
    /// QSR_INFO: IsValueType:false
    /// </remarks>
    internal class MacroManagerUIProxy : IDisposable
    {
        /// <summary>
        /// Set once in the constructor and released only by Dispose(true).
        /// </summary>
        protected readonly MacroManagerUIWeakRef m_wpRefObject;

        /// <summary>
        /// Non-null only while the wrapper owns a native object that has not yet been released.
        /// </summary>
        protected unsafe MacroManagerUI* m_pOwnedObject;

        /// <summary>
        /// Wraps a native object; the wrapper owns and frees it when ownsObject is true, and
        /// otherwise only borrows it from the application.
        /// </summary>
        internal unsafe MacroManagerUIProxy(MacroManagerUI* pObject, [MarshalAs(UnmanagedType.U1)] bool ownsObject)
        {
            // The weak reference is made either way: Dispose releases it, and IsValidObject falls
            // back to it once the owned pointer is cleared.
            m_wpRefObject = new MacroManagerUIWeakRef(pObject);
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

        internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            MacroManagerUI* pOwnedObject = m_pOwnedObject;
            if (pOwnedObject != null)
            {
                // The disposing path always runs the native dispose and then deletes the object.
                if (disposing)
                {
                    APIMacroManagerUI_realDispose(pOwnedObject);
                    delete(pOwnedObject, 16uL);
                }
                else
                {
                    // When a hospice exists, the pointer is handed to it and nothing is freed
                    // here.
                    if (gcHospiceGet() != null)
                    {
                        gcHospiceAdd(gcHospiceGet(), (IntPtr)m_pOwnedObject);
                    }
                    else if (!exitWithoutAtExitGet())
                    {
                        // This is reached only when there is no hospice and exitWithoutAtExitGet
                        // returns false. Otherwise the object is left alone.
                        APIMacroManagerUI_realDispose(pOwnedObject);
                        delete(pOwnedObject, 16uL);
                    }
                }
                // The pointer is cleared on every branch, so a later call returns at once instead
                // of freeing the object twice.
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
                // An owned object counts as valid without asking the weak reference. A borrowed
                // object is valid only while the weak pointer still resolves.
                bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
                GC.KeepAlive(this);
                return result;
            }
        }

        protected unsafe MacroManagerUI* getValidObject()
        {
            MacroManagerUI* pOwnedObject = m_pOwnedObject;
            // For example, an owned wrapper returns m_pOwnedObject directly, while a borrowed one
            // goes through getValidPtr and its validation.
            MacroManagerUI* ptr = pOwnedObject != null ? pOwnedObject : m_wpRefObject.getValidPtr();
            if (ptr == null)
            {
                throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship\\2025_px64\\Source\\Revit\\RevitUIAPI\\gensrc\\APIMacroManagerUIProxy.cpp", 85, "Autodesk::Revit::Proxy::UI::MacroManagerUIProxy::getValidObject"), "Cannot access disposed object of type MacroManagerUI.");
            }
            GC.KeepAlive(this);
            return ptr;
        }

        internal unsafe MacroManagerUI* getNativeObjectAsMacroManagerUI()
        {
            return getValidObject();
        }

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
                    // The weak reference is released even if freeing the owned object throws.
                    m_wpRefObject.Dispose();
                }
            }
            else
            {
                // The finalising path leaves the weak reference to its own clean-up.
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
