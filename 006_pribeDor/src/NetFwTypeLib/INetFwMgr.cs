/*
 * Declares the COM firewall manager interface, whose single property returns the local policy, the
 * starting point for reaching profiles and open ports.
 */
using System;
namespace NetFwTypeLib {

	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2") ]
	[System.Runtime.InteropServices.TypeIdentifier()]
	public interface INetFwMgr{
	
		INetFwPolicy LocalPolicy{
			[System.Runtime.InteropServices.DispId(1)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}
	}
}
