// Stand-in for the network lobby asset: four scripts import its namespace and use none of its types.
namespace Prototype.NetworkLobby
{
	internal static class Imported { }
}
