/*
 * Five switch kinds with implicit values that follow declaration order, so Simple is 0 and
 * PostChar is 4.
 */
namespace SevenZip.CommandLineParser
{
	public enum SwitchType
	{
		Simple,
		PostMinus,
		LimitedPostString,
		UnLimitedPostString,
		PostChar
	}
}
