/// <summary>
/// The RakNet library's peer (stubs/RakNet); managed code only passes pointers to it around.
/// </summary>
internal struct RakPeerInterface {
}

namespace RakNet
{
/// <summary>
/// The RakNet library's bit stream, opaque here like the peer.
/// </summary>
internal struct BitStream {
}
}
