using System.Buffers.Binary;
using System.Security.Cryptography;
using System.IO.Hashing;

namespace Kadzus
{
	// A working replacement for the Kadzus CRC32 plug-in: the standard CRC-32 as a HashAlgorithm,
	// handed on to System.IO.Hashing. The hash comes out big-endian, as the plug-in gives it.
	public class CRC32 : HashAlgorithm
	{
		Crc32 crc = new Crc32();

		public CRC32() { HashSizeValue = 32; }

		public override void Initialize() { crc.Reset(); }

		protected override void HashCore(byte[] array, int ibStart, int cbSize) { crc.Append(new System.ReadOnlySpan<byte>(array, ibStart, cbSize)); }

		protected override byte[] HashFinal()
		{
			byte[] hash = new byte[4];
			BinaryPrimitives.WriteUInt32BigEndian(hash, crc.GetCurrentHashAsUInt32());
			crc.Reset();
			return hash;
		}
	}
}
