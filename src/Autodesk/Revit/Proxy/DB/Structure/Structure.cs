// The proxies name this namespace in their using lines; no type in this library belongs to it.
namespace Autodesk.Revit.Proxy.DB.Structure
{
}
