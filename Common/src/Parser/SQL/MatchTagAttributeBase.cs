using System;

namespace Common.Parser.SQL
{
	/// <summary>
	/// Проверка: начинается ли в позиции position текста SQL данная конструкция.
	/// </summary>
	internal abstract class MatchTagAttributeBase
	{
		public abstract bool Match(string sql, int position);
	}

	/// <summary>
	/// Две ключевые слова подряд через пробельные символы (ORDER BY, GROUP BY, FOR UPDATE).
	/// </summary>
	internal abstract class MatchSimpleTwoWordTagAttribute : MatchTagAttributeBase
	{
		protected abstract string Name { get; }
		protected abstract string FirstWord { get; }
		protected abstract string SecondWord { get; }

		public override bool Match(string sql, int position)
		{
			int end = SimpleOneWordTag.MatchStart(FirstWord, sql, position);
			if (end < 0)
				return false;
			int next = end;
			while (next < sql.Length && char.IsWhiteSpace(sql[next]))
				next++;
			return next > end && SimpleOneWordTag.MatchStart(SecondWord, sql, next) >= 0;
		}
	}

	internal static class SimpleOneWordTag
	{
		/// <summary>
		/// Позиция за словом word, если оно (без учёта регистра, целым словом) стоит в sql с позиции position; иначе -1.
		/// </summary>
		public static int MatchStart(string word, string sql, int position)
		{
			if (sql == null || position < 0 || position + word.Length > sql.Length)
				return -1;
			if (string.Compare(sql, position, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
				return -1;
			if (position > 0 && IsWordChar(sql[position - 1]))
				return -1;
			int end = position + word.Length;
			if (end < sql.Length && IsWordChar(sql[end]))
				return -1;
			return end;
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}
	}
}
