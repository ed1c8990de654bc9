/*
 * String and tree helpers the scraping steps lean on, the phone rules, and the random waits
 * between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Obsalin
{
    public static class Extensions
    {
        /// <summary>
        /// string.Split(string, StringSplitOptions), which net48 lacks; an empty separator splits nothing.
        /// </summary>
        public static string[] Split(this string text, string separator, StringSplitOptions options)
        {
            if (string.IsNullOrEmpty(separator)) return new[] { text };
            return text.Split(new[] { separator }, options);
        }

        /// <summary>
        /// Removes every piece from text; empty pieces are skipped.
        /// </summary>
        public static string ReplaceByEmpty(this string text, params string[] pieces)
        {
            foreach (var piece in pieces.Where(p => !string.IsNullOrEmpty(p)))
                text = text?.Replace(piece, "");
            return text;
        }

        public static string ReplaceFirst(this string text, string search, string replace)
        {
            var index = string.IsNullOrEmpty(search) ? -1 : text.IndexOf(search, StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }

        public static bool IsNumber(this string text) => int.TryParse(text, out _);

        /// <summary>
        /// Every node below the collection, each before its children.
        /// </summary>
        public static IEnumerable<TreeNode> Descendants(this TreeNodeCollection nodes)
            => nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Descendants().Prepend(n));
    }

    public static class StringHelper
    {
        /// <summary>
        /// The text between the first start and the end after it, empty when either is missing.
        /// </summary>
        public static string GetBetween(string text, string start, string end)
        {
            text = text ?? "";
            var from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0) return "";
            from += start.Length;
            var to = text.IndexOf(end, from, StringComparison.Ordinal);
            return to < 0 ? "" : text.Substring(from, to - from);
        }

        /// <summary>
        /// Keeps the phone's digits, drops the initial filterPhoneInitial when the number starts
        /// with it, then lays the digits over the '#' places of phoneFormat, keeping its other
        /// characters; digits beyond the format follow it, and an empty format gives the digits.
        /// </summary>
        public static string FormatPhone(string phone, string phoneFormat, string filterPhoneInitial)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            if (!string.IsNullOrEmpty(filterPhoneInitial) && digits.StartsWith(filterPhoneInitial, StringComparison.Ordinal))
                digits = digits.Substring(filterPhoneInitial.Length);
            if (string.IsNullOrEmpty(phoneFormat) || digits == "") return digits;

            var result = new StringBuilder();
            var next = 0;
            foreach (var c in phoneFormat)
            {
                if (c != '#') result.Append(c);
                else if (next < digits.Length) result.Append(digits[next++]);
                else break;
            }
            return result.Append(digits.Substring(next)).ToString();
        }
    }

    public class RandomGenerator
    {
        static readonly Random Random = new Random();

        /// <summary>
        /// A number from min to max, both ends included.
        /// </summary>
        public int RandomNumber(int min, int max)
        {
            lock (Random) return Random.Next(min, max + 1);
        }
    }
}
