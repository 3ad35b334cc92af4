/*
 * Matches when SimpleOneWordTag.MatchStart, given the subclass Name, the SQL text and the
 * position, returns zero or more.
 */
namespace Common.Parser.SQL
{
	internal abstract class MatchSimpleOneWordTagAttribute : MatchTagAttributeBase
	{
		protected abstract string Name { get; }

		public override bool Match(string sql, int position)
		{
			return SimpleOneWordTag.MatchStart(Name, sql, position) >= 0;
		}
	}
}
