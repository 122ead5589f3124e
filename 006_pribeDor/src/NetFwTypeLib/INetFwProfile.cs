/*
 * Declares the COM firewall profile interface, reached through the policy's CurrentProfile,
 * exposing the collection of ports opened for every program.
 */
using System;
namespace NetFwTypeLib {

	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.TypeIdentifier()]
	[System.Runtime.InteropServices.Guid("174A0DDA-E9F9-449D-993B-21AB667CA456") ]
	public interface INetFwProfile{
	
		INetFwOpenPorts GloballyOpenPorts{
			[System.Runtime.InteropServices.DispId(8)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}
	}
}
