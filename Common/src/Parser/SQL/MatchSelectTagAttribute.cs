namespace Common.Parser.SQL
{
	/// <summary>
	/// Supplies SELECT as the Name that the one-word base passes to SimpleOneWordTag.MatchStart.
	/// </summary>
	internal class MatchSelectTagAttribute : MatchSimpleOneWordTagAttribute
	{
		protected override string Name
		{
			get
			{
				return "SELECT";
			}
		}
	}
}
