/*
 * Supplies the tag name FOR_UPDATE and the words FOR and UPDATE to the inherited two-word matcher
 * base.
 */
namespace Common.Parser.SQL
{
	internal class MatchForUpdateTagAttribute : MatchSimpleTwoWordTagAttribute
	{
		protected override string Name
		{
			get
			{
				return "FOR_UPDATE";
			}
		}

		protected override string FirstWord
		{
			get
			{
				return "FOR";
			}
		}

		protected override string SecondWord
		{
			get
			{
				return "UPDATE";
			}
		}
	}
}
