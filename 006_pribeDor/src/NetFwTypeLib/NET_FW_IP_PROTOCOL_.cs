/*
 * Lists the protocols a firewall port entry can use; TCP and UDP carry their IP protocol numbers.
 */
namespace NetFwTypeLib {
	[System.Runtime.InteropServices.TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
	public enum NET_FW_IP_PROTOCOL_ {

		NET_FW_IP_PROTOCOL_TCP = 6,

		NET_FW_IP_PROTOCOL_UDP = 17,

		NET_FW_IP_PROTOCOL_ANY = 256,
	}
}
