/*
 * Dispatches a tag string to a parser delegate chosen by a lower-cased key. The constructor
 * registers VCB.sTagV, which builds a UserRightStruct from a flag list, and VCB.sTagS, which
 * returns the argument text. TagExtra.GetArgString takes the text between Key( and the next
 * closing parenthesis.
 */
using System;
using System.Collections;

using Common.AccessManage;

namespace Common.Parser
{
	public delegate object TagParserDelegate(string InTag);

	public class TagParser
	{
		private Hashtable ParsMethods;

		public TagParser()
		{
			this.ParsMethods = new Hashtable();
			this.AddKeyParser(VCB.sTagV, new TagParserDelegate(this.ParseVTag));
			this.AddKeyParser(VCB.sTagS, new TagParserDelegate(this.ParseSTag));
		}

		public object Parse(string Key, string InTag)
		{
			// An unregistered key gives a null delegate, and invoking that throws, so check
			// CanParse first.
			return (this.ParsMethods[Key.ToLower()] as TagParserDelegate)(InTag);
		}

		public bool CanParse(string Key)
		{
			return this.ParsMethods.ContainsKey(Key.ToLower());
		}

		public void AddKeyParser(string Key, TagParserDelegate PMethod)
		{
			// Null or empty keys are skipped, and a key already present keeps its first delegate.
			if (!String.IsNullOrEmpty(Key))
			{
				string _Key = Key.ToLower();
				if (!this.ParsMethods.Contains(_Key))
				{
					this.ParsMethods.Add(_Key, PMethod);
				}
			}
		}

		private object ParseVTag(String InTag)
		{
			//	{V(x)}
			String S = TagExtra.GetArgString(VCB.sTagV, InTag);
			if (!String.IsNullOrEmpty(InTag))
			{
				UserRightStruct UserR = new UserRightStruct(false, false, false, false);
				// Each separator-split token sets one flag, ignoring case; tokens other than a, o,
				// g and n are ignored.
				foreach (string str in S.Split(VCB.sTagSep))
				{
					switch (str.ToLower())
					{
						case "a": // Administrator
							UserR._av_Admin = true;
							break;
						case "o": // Operator
							UserR._av_Operator = true;
							break;
						case "g": // Guest
							UserR._av_Guest = true;
							break;
						case "n": // Nope
							UserR._av_Nope = true;
							break;
					}
				}
				return UserR;
			}
			// Empty tag text yields the (true, true, true, false) default rather than the
			// all-false start used above.
			return new UserRightStruct(true, true, true, false);
		}

		private string ParseSTag(string InTag)
		{
			return TagExtra.GetArgString(VCB.sTagS, InTag);
		}

	}

	public static class TagExtra
	{
		public static string GetArgString(String Key, String InTag)
		{
			String Temp = InTag;
			int iPos = InTag.IndexOf(Key + "(");
			if (iPos != -1)
			{
				iPos = iPos + (Key + "(").Length;
				// Example: key S and tag {S(abc)} give abc; with no closing parenthesis IndexOf
				// returns -1 and Substring throws.
				int iBPos = Temp.IndexOf(")", iPos);
				Temp = Temp.Substring(iPos, iBPos - iPos);
			}
			else
			{
				return String.Empty;
			}
			return Temp;
		}
	}
}
