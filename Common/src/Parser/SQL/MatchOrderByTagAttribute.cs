/*
 * Supplies the tag name ORDER_BY and the words ORDER and BY to the inherited two-word matcher
 * base.
 */
namespace Common.Parser.SQL
{
	internal class MatchOrderByTagAttribute : MatchSimpleTwoWordTagAttribute
	{
		protected override string Name
		{
			get
			{
				return "ORDER_BY";
			}
		}

		protected override string FirstWord
		{
			get
			{
				return "ORDER";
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
