/*
 * Supplies the tag name GROUP_BY and the words GROUP and BY to the inherited two-word matcher
 * base.
 */
namespace Common.Parser.SQL
{
	internal class MatchGroupByTagAttribute : MatchSimpleTwoWordTagAttribute
	{
		protected override string Name
		{
			get
			{
				return "GROUP_BY";
			}
		}

		protected override string FirstWord
		{
			get
			{
				return "GROUP";
			}
		}

		protected override string SecondWord
		{
			get
			{
				return "BY";
			}
		}
	}
}
