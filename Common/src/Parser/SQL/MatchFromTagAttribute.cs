/*
 * Supplies FROM as the Name that the one-word base passes to SimpleOneWordTag.MatchStart.
 */
namespace Common.Parser.SQL
{
	internal class MatchFromTagAttribute : MatchSimpleOneWordTagAttribute
	{
		protected override string Name
		{
			get
			{
				return "FROM";
			}
		}
	}
}
