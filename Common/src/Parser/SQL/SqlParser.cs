using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Common.Parser.SQL
{
    /// <summary>
    /// Разбор запроса SELECT на предложения (SELECT, FROM, WHERE, GROUP BY, ORDER BY, FOR UPDATE) верхнего
    /// уровня, чтобы заменить условие WHERE и собрать запрос обратно
    /// </summary>
    public class SqlParser
    {
        private class MatchWhereTagAttribute : MatchSimpleOneWordTagAttribute
        {
            protected override string Name { get { return "WHERE"; } }
        }

        private static readonly MatchTagAttributeBase[] Tags = new MatchTagAttributeBase[]
        {
            new MatchSelectTagAttribute(), new MatchFromTagAttribute(), new MatchWhereTagAttribute(),
            new MatchGroupByTagAttribute(), new MatchOrderByTagAttribute(), new MatchForUpdateTagAttribute()
        };
        private static readonly string[] TagTexts = { "SELECT", "FROM", "WHERE", "GROUP BY", "ORDER BY", "FOR UPDATE" };
        private const int WHERE = 2;

        /// <summary> тексты предложений без ключевых слов, по порядку Tags; null - предложения нет </summary>
        private string[] Clauses = new string[6];
        private string Prefix = string.Empty;

        /// <summary> условие WHERE (без слова WHERE); null или пусто - без условия </summary>
        public string WhereClause
        {
            get { return Clauses[WHERE]; }
            set { Clauses[WHERE] = value; }
        }

        /// <summary>
        /// Разбирает запрос. Ключевые слова ищутся вне кавычек и скобок, поэтому подзапросы
        /// остаются внутри своих предложений.
        /// </summary>
        public void Parse(string sql)
        {
            Clauses = new string[6];
            Prefix = string.Empty;
            int current = -1;
            int bodyStart = 0;
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                    continue;
                }
                if (c == '\'' || c == '"')
                {
                    quote = c;
                    continue;
                }
                if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                if (depth != 0 || !IsWordChar(c) || (i > 0 && IsWordChar(sql[i - 1])))
                    continue;
                for (int t = current + 1; t < Tags.Length; t++)
                {
                    if (Tags[t].Match(sql, i))
                    {
                        Store(current, sql.Substring(bodyStart, i - bodyStart));
                        current = t;
                        // тело предложения начинается после ключевого слова (двух слов)
                        int pos = SimpleOneWordTag.MatchStart(TagTexts[t].Split(' ')[0], sql, i);
                        if (TagTexts[t].Contains(" "))
                        {
                            while (char.IsWhiteSpace(sql[pos])) pos++;
                            pos = SimpleOneWordTag.MatchStart(TagTexts[t].Split(' ')[1], sql, pos);
                        }
                        bodyStart = pos;
                        i = pos - 1;
                        break;
                    }
                }
            }
            Store(current, sql.Substring(bodyStart));
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private void Store(int clause, string text)
        {
            if (clause < 0)
                Prefix = text;
            else
                Clauses[clause] = text.Trim();
        }

        /// <summary>
        /// Собирает запрос. Пробелы сжимаются, квадратные скобки отделяются пробелами
        /// ("GetFilter[]" дает "GetFilter [ ]").
        /// </summary>
        public string ToText()
        {
            StringBuilder sb = new StringBuilder(Prefix);
            for (int t = 0; t < Clauses.Length; t++)
                if (!string.IsNullOrEmpty(Clauses[t]))
                    sb.Append(' ').Append(TagTexts[t]).Append(' ').Append(Clauses[t]);
            string text = Regex.Replace(sb.ToString(), @"('[^']*')|\[|\]", m => m.Value.Length > 1 ? m.Value : " " + m.Value + " ");
            return Regex.Replace(text, @"('[^']*')|\s+", m => m.Value.StartsWith("'") ? m.Value : " ").Trim();
        }
    }
}
