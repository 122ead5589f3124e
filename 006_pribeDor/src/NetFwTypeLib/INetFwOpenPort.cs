/*
 * Describes one firewall port opening as a COM interface; a caller sets its name, protocol, port
 * number, scope and enabled flag, then passes it to the open-ports collection's Add. The DispId
 * values must match the COM interface, so they are not renumbered even where they skip values.
 */
using System;
namespace NetFwTypeLib {

	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7") ]
	[System.Runtime.InteropServices.TypeIdentifier()]
	public interface INetFwOpenPort{
	
		System.String Name{
			[System.Runtime.InteropServices.DispId(1)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
			[System.Runtime.InteropServices.DispId(1)]
			[param: System.Runtime.InteropServices.In]
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			set;
		}
	
		/// <summary>
		/// Takes a NET_FW_IP_PROTOCOL_ value, for example TCP (6) or UDP (17).
		/// </summary>
		NET_FW_IP_PROTOCOL_ Protocol{
			[System.Runtime.InteropServices.DispId(3)]
			get;
			[System.Runtime.InteropServices.DispId(3)]
			[param: System.Runtime.InteropServices.In]
			set;
		}
	
		/// <summary>
		/// A plain int; nothing here checks that it lies in the valid port range.
		/// </summary>
		int Port{
			[System.Runtime.InteropServices.DispId(4)]
			get;
			[System.Runtime.InteropServices.DispId(4)]
			[param: System.Runtime.InteropServices.In]
			set;
		}
	
		/// <summary>
		/// Takes a NET_FW_SCOPE_ value choosing which addresses may reach the port.
		/// </summary>
		NET_FW_SCOPE_ Scope{
			[System.Runtime.InteropServices.DispId(5)]
			get;
			[System.Runtime.InteropServices.DispId(5)]
			[param: System.Runtime.InteropServices.In]
			set;
		}
	
		bool Enabled{
			[System.Runtime.InteropServices.DispId(7)]
			get;
			[System.Runtime.InteropServices.DispId(7)]
			[param: System.Runtime.InteropServices.In]
			set;
		}
	}
}
