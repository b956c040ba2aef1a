/*
 * Lets the API reach a UIView that the application owns through one native weak pointer.
 * getValidPtr returns the view or throws, checking first that this wrapper is undisposed and then
 * that the view still exists. isValid gives the same answer as a bool without throwing. Dispose
 * deletes the weak pointer once and nulls the field, which turns any later call into a no-op.
 */
using System;
using System.Runtime.InteropServices;
using static Autodesk.Revit.InternalStaticConverters;

namespace Autodesk.Revit
{
    internal class UIViewWeakRef : IDisposable
    {
        /// <summary>
        /// Null after Dispose; its link's target goes null when the application disposes the view.
        /// </summary>
        private unsafe NativeWeakPointer* m_weakPtr;

        /// <summary>
        /// Makes the native weak pointer to an object that the application owns.
        /// </summary>
        internal unsafe UIViewWeakRef(UIView* pObject)
        {
            m_weakPtr = newNativeWeakPointer(pObject);
            GC.KeepAlive(this);
        }

        internal unsafe UIView* getValidPtr()
        {
            validateManagedInstance(m_weakPtr);
            // The link is the weak pointer's first field, so the pointer doubles as a link
            // pointer.
            UIView* ptr = (UIView*)getProxyLinkTarget((ProxyLink*)m_weakPtr);
            validateNativeInstance(ptr);
            GC.KeepAlive(this);
            return ptr;
        }

        /// <summary>
        /// False, rather than a throw, once either the weak pointer or its target is gone.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe bool isValid()
        {
            NativeWeakPointer* weakPtr = m_weakPtr;
            bool result = weakPtr != null && getProxyLinkTarget((ProxyLink*)weakPtr) != null;
            GC.KeepAlive(this);
            return result;
        }

        private unsafe void deleteWeakPointer()
        {
            try
            {
                NativeWeakPointer* weakPtr = m_weakPtr;
                if (weakPtr != null)
                {
                    // Flag 1 has the core free this weak pointer's block, not only unlink it.
                    deleteNativeWeakPointer(weakPtr, 1u);
                }
            }
            finally
            {
                // Set in finally so a throwing delete still marks the wrapper as disposed.
                m_weakPtr = null;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            deleteWeakPointer();
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
