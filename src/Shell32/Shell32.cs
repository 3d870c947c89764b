/*
 * Declares the COM interfaces needed to walk a shell namespace. Shell.NameSpace yields a Folder,
 * Folder.Items yields an enumerable FolderItems, and each item can be read as FolderItem2 for its
 * path, folder flag and extended properties.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// The GUID and TypeIdentifier let this local interface stand in for the registered COM type,
    /// so the GUID must match exactly.
    /// </summary>
    [Guid("D8F015C0-C278-11CE-A49E-444553540000")]
    [TypeIdentifier]
    [ComImport]
    public interface Shell
    {
        [DispId(0x60020002)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Folder NameSpace([In][MarshalAs(UnmanagedType.Struct)] object vDir);
    }

    [TypeIdentifier]
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [DefaultMember("Title")]
    [ComImport]
    public interface Folder
    {
        [DispId(0x60020004)]
        [return: MarshalAs(UnmanagedType.Interface)]
        FolderItems Items();
    }

    [Guid("EDC817AA-92B8-11D1-B075-00C04FC33AA5")]
    [DefaultMember("Name")]
    [TypeIdentifier]
    [ComImport]
    public interface FolderItem2 : FolderItem
    {
        string Path { [DispId(0x60020004)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        bool IsFolder { [DispId(0x60020008)] get; }
        /// <summary>
        /// The VARIANT result comes back as dynamic, so each caller converts it for the property it
        /// asks for.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x60030001)]
        dynamic ExtendedProperty([In][MarshalAs(UnmanagedType.BStr)] string bstrPropName);
    }

    /// <summary>
    /// Left empty because callers only need it as the base of FolderItem2.
    /// </summary>
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [DefaultMember("Name")]
    [TypeIdentifier]
    [ComImport]
    public interface FolderItem
    {
    }

    [Guid("744129E0-CBE5-11CE-8350-444553540000")]
    [ComImport]
    [TypeIdentifier]
    public interface FolderItems : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard enumerator slot. The custom marshaler turns the COM enumerator
        /// into an IEnumerator, so foreach over Items() works.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }
}
