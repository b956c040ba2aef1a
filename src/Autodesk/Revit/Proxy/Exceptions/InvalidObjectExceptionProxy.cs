using System;

namespace Autodesk.Revit.Proxy.Exceptions
{
    /// <summary>
    /// Thrown when a wrapper is asked for a native object that was disposed, on either side.
    /// </summary>
    internal class InvalidObjectExceptionProxy : Exception
    {
        /// <summary>
        /// The native function that found the object invalid.
        /// </summary>
        internal readonly FunctionIdProxy m_functionId;

        internal InvalidObjectExceptionProxy(FunctionIdProxy functionId, string message)
            : base(message)
        {
            m_functionId = functionId;
        }
    }
}
