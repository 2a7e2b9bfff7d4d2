// Stand-in for Microsoft.Xna.Framework.Net (Xbox LIVE networking), which MonoGame does not have.
// The game only creates one writer and one reader; they read and write a memory buffer.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }
    }
}
