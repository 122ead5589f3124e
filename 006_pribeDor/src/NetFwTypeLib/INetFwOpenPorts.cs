/*
 * Wraps the COM collection of globally opened ports: Add registers a configured port entry, and
 * enumeration yields the entries already present.
 */
using System;
namespace NetFwTypeLib {

	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.TypeIdentifier()]
	[System.Runtime.InteropServices.Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2") ]
	public interface INetFwOpenPorts : System.Collections.IEnumerable {
	
		[System.Runtime.InteropServices.DispId(2)]
		void Add([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetFwOpenPort Port);
	
		/// <summary>
		/// DispId -4 is the standard COM enumerator slot; the custom marshaler turns the returned
		/// COM enumerator into a .NET IEnumerator so foreach can walk the ports.
		/// </summary>
		[System.Runtime.InteropServices.DispId(-4)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler ,MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new System.Collections.IEnumerator GetEnumerator();
	}
}
