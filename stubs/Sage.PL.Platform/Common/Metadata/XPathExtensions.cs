// Stand-in for the host platform's XPath helpers of the metadata forms
// (Sage.PL.Common.Metadata.API.Extensions): paths such as "/Root/Part/Field[2]".
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Extensions
{
    public static class XPathExtensions
    {
        /// <summary>
        /// The parts joined into a path from the root, e.g. ("A", "/B/C", "D") gives "/A/B/C/D".
        /// </summary>
        public static string JoinWithRoot(params object[] parts)
        {
            return "/" + Join(parts.Select(p => p?.ToString()).ToArray()).TrimStart('/');
        }

        public static string JoinWithRoot(this string part) => JoinWithRoot(new object[] { part });

        public static string JoinWithRoot(this string[] parts) => JoinWithRoot(parts.Cast<object>().ToArray());

        /// <summary>
        /// The parts joined with single slashes; the first part keeps its leading slash.
        /// </summary>
        public static string Join(params string[] parts)
        {
            var segments = parts.Where(p => !string.IsNullOrEmpty(p)).Select((p, i) => i == 0 ? p.TrimEnd('/') : p.Trim('/'));
            return string.Join("/", segments);
        }

        /// <summary>
        /// The path without its last element.
        /// </summary>
        public static string Parent(string xPath)
        {
            int last = xPath.TrimEnd('/').LastIndexOf('/');
            return last <= 0 ? "/" : xPath.Substring(0, last);
        }

        /// <summary>
        /// The path with the last element of that name given the index, e.g. "/A/Row/B" with ("Row", 2) gives "/A/Row[2]/B".
        /// </summary>
        public static string SetElementIndex(this string xPath, string elementName, int index)
        {
            var segments = xPath.Split('/').ToList();
            int position = segments.FindLastIndex(s => Regex.Replace(s, @"\[\d+\]$", string.Empty) == elementName);
            if (position >= 0)
            {
                segments[position] = elementName + "[" + index + "]";
            }

            return string.Join("/", segments);
        }

        /// <summary>
        /// The path with its last element replaced.
        /// </summary>
        public static string ReplaceLeaf(this string xPath, string leaf)
        {
            return Parent(xPath) + "/" + leaf;
        }

        public static DataOperation GetOperationByName(this IList<DataOperation> operations, string operationName)
        {
            return operations.FirstOrDefault(o => o.Name == operationName);
        }
    }
}
