/*
 * Declares the COM firewall policy interface, reached through the manager's LocalPolicy, whose one
 * property returns the active firewall profile.
 */
using System;
namespace NetFwTypeLib {

	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC") ]
	[System.Runtime.InteropServices.TypeIdentifier()]
	public interface INetFwPolicy{
	
		INetFwProfile CurrentProfile{
			[System.Runtime.InteropServices.DispId(1)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}
	}
}
