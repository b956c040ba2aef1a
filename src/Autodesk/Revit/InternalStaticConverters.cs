using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.Exceptions;

namespace Autodesk.Revit
{
    /// <summary>
    /// Calls shared by the proxies and weak references. This half validates pointers; the native
    /// core's half is declared where the core is.
    /// </summary>
    internal static partial class InternalStaticConverters
    {
        /// <summary>
        /// A null weak pointer means the weak reference itself was disposed.
        /// </summary>
        internal static unsafe void validateManagedInstance(NativeWeakPointer* weakPtr)
        {
            if (weakPtr == null)
            {
                throw new InvalidObjectExceptionProxy(new FunctionIdProxy("InternalStaticConverters.cs", 19, "Autodesk::Revit::InternalStaticConverters::validateManagedInstance"), "Cannot access disposed weak reference.");
            }
        }

        /// <summary>
        /// A null target means the application disposed the native object.
        /// </summary>
        internal static unsafe void validateNativeInstance(void* ptr)
        {
            if (ptr == null)
            {
                throw new InvalidObjectExceptionProxy(new FunctionIdProxy("InternalStaticConverters.cs", 30, "Autodesk::Revit::InternalStaticConverters::validateNativeInstance"), "Cannot access native object disposed by the application.");
            }
        }
    }
}
