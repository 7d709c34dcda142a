using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// COM interface identified by this GUID; it declares only the text property, so it is bound
    /// through IDispatch by DispId, and the DispId and marshalling must match the MSHTML definition.
    /// </summary>
    [ComImport, Guid("3050F28B-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLScriptElement
    {
        string text
        {
            [DispId(1006)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // Setter shares DispId 1006 with the getter; both marshal as BSTR.
            [DispId(1006)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
