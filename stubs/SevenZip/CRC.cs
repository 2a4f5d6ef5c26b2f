// Part of the stand-in for the LZMA SDK: CRC-32 (reflected 0xEDB88320), computed by SharpCompress.
namespace SevenZip
{
	public class CRC
	{
		public static uint CalculateDigest(byte[] data, uint offset, uint size)
		{
			SharpCompress.Compressors.Deflate.CRC32 crc = new SharpCompress.Compressors.Deflate.CRC32();
			crc.SlurpBlock(data, (int)offset, (int)size);
			return (uint)crc.Crc32Result;
		}
	}
}
