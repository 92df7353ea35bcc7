/*
 * Wraps a string in a CDATA section; a null string yields an empty section.
 */
using System;

namespace DND5E.Core.Helpers
{
    public static class Extensions
    {
        public static string ToXmlSafe(this string str)
        {
            return String.Format("<![CDATA[{0}]]>", str);
        }
    }
}
