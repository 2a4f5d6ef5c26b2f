// Part of the stand-in for the LZMA SDK: the LZMA encoder, handing on to SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder : IWriteCoderProperties
	{
		// SharpCompress's defaults: lc 3, lp 0, pb 2, 1 MiB dictionary, no end marker.
		private LzmaEncoderProperties m_Properties = LzmaEncoderProperties.Default;

		public void WriteCoderProperties(Stream outStream)
		{
			byte[] properties = new LzmaStream(m_Properties, false, Stream.Null).Properties;
			outStream.Write(properties, 0, properties.Length);
		}

		/// <summary>
		/// Writes the raw LZMA stream of all that is left in inStream; outStream stays open.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			using (LzmaStream lzma = new LzmaStream(m_Properties, false, outStream))
			{
				inStream.CopyTo(lzma);
			}
		}
	}
}
