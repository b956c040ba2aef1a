namespace Autodesk.Revit.Proxy
{
    /// <summary>
    /// Names the native function that raised an error: its source file, line and qualified name.
    /// </summary>
    internal class FunctionIdProxy
    {
        internal readonly string m_file;

        internal readonly int m_line;

        internal readonly string m_function;

        internal FunctionIdProxy(string file, int line, string function)
        {
            m_file = file;
            m_line = line;
            m_function = function;
        }
    }
}
