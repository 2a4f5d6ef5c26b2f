// Part of the stand-in for the LZMA SDK: the LZMA decoder, handing on to SharpCompress's LZMA Decoder.
using System.IO;

namespace SevenZip.Compression.LZMA
{
	public class Decoder : ISetDecoderProperties
	{
		private SharpCompress.Compressors.LZMA.Decoder m_Decoder = new SharpCompress.Compressors.LZMA.Decoder();

		public void SetDecoderProperties(byte[] properties)
		{
			m_Decoder.SetDecoderProperties(properties);
		}

		/// <summary>
		/// Decodes the raw LZMA stream from inStream and stops after outSize bytes.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			// SharpCompress reports a data error for an empty stream; there is nothing to decode.
			if (outSize != 0)
			{
				m_Decoder.Code(inStream, outStream, inSize, outSize, null);
			}
		}
	}
}
