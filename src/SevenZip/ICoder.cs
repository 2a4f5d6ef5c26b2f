// ICoder.cs

using System;

namespace SevenZip
{
	public interface ICodeProgress
	{
		/// <summary>
		/// Reports progress as two 64-bit counts, the input size first and the output size second.
		/// </summary>
		void SetProgress(Int64 inSize, Int64 outSize);
	};

	public interface IWriteCoderProperties
	{
		/// <summary>
		/// Writes the properties to a stream the caller supplies instead of returning them.
		/// </summary>
		void WriteCoderProperties(System.IO.Stream outStream);
	}

	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}

	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	}
}
