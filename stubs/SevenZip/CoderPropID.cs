// Part of the stand-in for the LZMA SDK: the property ids that ISetCoderProperties (src/SevenZip/ICoder.cs) takes.
namespace SevenZip
{
	public enum CoderPropID
	{
		DefaultProp = 0,
		DictionarySize,
		UsedMemorySize,
		Order,
		BlockSize,
		PosStateBits,
		LitContextBits,
		LitPosBits,
		NumFastBytes,
		MatchFinder,
		MatchFinderCycles,
		NumPasses,
		Algorithm,
		NumThreads,
		EndMarker
	}
}
