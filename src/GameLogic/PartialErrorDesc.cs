/*
 * Builds the display text for a numeric error code. It looks up the code's description template
 * and code type, turns printf-style markers into numbered .NET placeholders, and fills them from
 * the arguments when there are enough.
 */
#region Using Directives

using System.Collections.Generic;
using Database;

#endregion

namespace GameLogic
{
    public class PartialErrorDesc
    {
        private const string UnknownError = "UnknownError";
        public static string GetErrorFullDesc(int code, List<string> args, out int codeType)
        {
            codeType = 0;
            string desc;
            if (ErrorCode.GetCodeDesc((int)code, out desc, out codeType))
            {
                // Each '%' followed by i, u, l, f, d or s becomes the next "{n}". For example,
                // "Need %d gold for %s" becomes "Need {0} gold for {1}", and args ["5","sword"]
                // then give "Need 5 gold for sword". Other '%' pairs and a trailing '%' stay as
                // they are.
                int replaceIndex = 0;
                for (int index = 0; ; index++)
                {
                    index = desc.IndexOf("%", index);
                    if (index < 0)
                    {
                        break;
                    }
                    if (index >= desc.Length - 1)
                    {
                        break;
                    }
                    switch (desc[index + 1])
                    {
                        case 'i': case 'u': case 'l':
                        case 'f': case 'd':
                        case 's':
                            {
                                desc = desc.Remove(index, 2);
                                desc = desc.Insert(index, "{" + replaceIndex + "}");
                                replaceIndex++;
                            }
                            break;
                    }
                }
                // When there are no placeholders, or fewer args than placeholders, the template is
                // returned with any "{n}" markers left unformatted.
                if (replaceIndex > 0 && args != null && args.Count >= replaceIndex)
                {
                    return string.Format(desc, args.ToArray());
                }
            }
            return desc;
        }
    }
}
