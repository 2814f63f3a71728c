using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// Reads code lists from a plain text listing such as <c>UNSL.*</c> or <c>UNCL.*</c>,
    /// read as Latin-1: for each data element a block with its header, the codes with their
    /// names and the fields "Desc:", "Repr:" and "Note:", the blocks separated by lines of hyphens.
    /// </summary>
    public class UnclLoader
    {
        /// <summary>
        /// A separator line of the listing: twenty or more hyphens, equals signs or
        /// box-drawing characters.
        /// </summary>
        private static readonly Regex Separator = new(
            @"^[Ä─=-]{20,}\s*$",
            RegexOptions.Compiled);

        /// <summary>
        /// Header of a code list: a four digit element id at the left area of the page,
        /// the name behind at least two blanks, possibly with the usage in square brackets and
        /// marks of the editor (+ * # | X) in front.
        /// </summary>
        private static readonly Regex Header = new(
            @"^\s{0,8}(?:[+*#|X]{1,2}\s+)?(?<id>\d{4})\s{2,}(?<name>.+?)\s*(?:\[(?<usage>[BIC])\])?\s*$",
            RegexOptions.Compiled);

        /// <summary>
        /// A code entry: the code value — up to 17 letters and digits — possibly behind marks of
        /// the editor, the name behind at least one blank.
        /// </summary>
        private static readonly Regex Entry = new(
            @"^(?:[+*#|X]{1,2}\s+|\s{2,9})(?:[+*#|X]{1,2}\s+)?(?<code>[A-Za-z0-9]{1,17})\s{1,}(?<name>\S.*?)\s*$",
            RegexOptions.Compiled);

        /// <summary>
        /// A wrapped line: indented to the area of the names.
        /// </summary>
        private static readonly Regex Continuation = new(
            @"^\s{10,}\S",
            RegexOptions.Compiled);

        private static readonly Regex Field = new(
            @"^\s*(?<key>Desc|Repr|Note):\s*(?<value>.*)$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Keyed by element id ignoring case; if two blocks carry the same id, the later block
        /// wins.
        /// </summary>
        public Dictionary<string, CodeList> Load(string path)
        {
            var lists = new Dictionary<string, CodeList>(StringComparer.OrdinalIgnoreCase);
            var block = new List<string>();
            foreach (var line in File.ReadLines(path, Encoding.Latin1))
            {
                // Separator lines belong to no block, and the lines before the first separator
                // form a block of their own.
                if (Separator.IsMatch(line))
                {
                    Absorb(lists, block);
                    block.Clear();
                }
                else
                {
                    block.Add(line);
                }
            }
            // The text after the last separator forms a final block, so a listing without a
            // closing separator still yields its last list.
            Absorb(lists, block);
            return lists;
        }

        private static void Absorb(Dictionary<string, CodeList> lists, List<string> block)
        {
            var list = ParseBlock(block);
            if (list != null) lists[list.ElementId] = list;
        }

        /// <summary>
        /// Reads a block between two separator lines: the header line, then field lines, code
        /// entries and wrapped lines. A block without a header yields no code list.
        /// </summary>
        private static CodeList ParseBlock(List<string> block)
        {
            // Leading blank lines are skipped. The first non-blank line must be a header, or the
            // whole block is dropped.
            var index = 0;
            while (index < block.Count && block[index].Trim().Length == 0) index++;
            if (index >= block.Count) return null;

            // A header-like line later in the block is not recognised as a header.
            var header = Header.Match(block[index]);
            if (!header.Success) return null;

            var list = new CodeList
            {
                ElementId = header.Groups["id"].Value,
                Name = header.Groups["name"].Value.Trim(),
                Usage = header.Groups["usage"].Value
            };
            CodeValue current = null;
            var text = new StringBuilder();
            string field = null;   // the open field, e.g. "DESC" / "REPR"

            index++;
            for (; index < block.Count; index++)
            {
                var line = block[index];
                if (line.Trim().Length == 0) continue;

                // Field lines are tested before wrapped lines, so an indented "Note:" starts a new
                // field instead of extending the text.
                var fieldLine = Field.Match(line);
                if (fieldLine.Success)
                {
                    Flush(list, ref current, text, ref field);
                    field = fieldLine.Groups["key"].Value.ToUpperInvariant();
                    text.Append(fieldLine.Groups["value"].Value.Trim());
                    continue;
                }

                // A deeply indented line with neither a field nor a code open falls through to the
                // entry match.
                if (Continuation.IsMatch(line) && (field != null || current != null))
                {
                    // Wrapped line: to the open text behind a space.
                    if (text.Length > 0) text.Append(' ');
                    text.Append(line.Trim());
                    continue;
                }

                // A line that matches none of the patterns is ignored.
                var entry = Entry.Match(line);
                if (entry.Success)
                {
                    // Flush runs first so that the previous code is stored with the description
                    // gathered for it.
                    Flush(list, ref current, text, ref field);
                    current = new CodeValue
                    {
                        Code = entry.Groups["code"].Value,
                        Name = entry.Groups["name"].Value
                    };
                }
            }
            // Stores the code or field still open at the end of the block.
            Flush(list, ref current, text, ref field);
            return list;
        }

        /// <summary>
        /// Closes the open piece of text: inside a field into its member, otherwise behind
        /// the current code value.
        /// </summary>
        private static void Flush(CodeList list, ref CodeValue current, StringBuilder text, ref string field)
        {
            var value = text.ToString().Trim();
            text.Clear();

            // A field is closed without storing current. The field line that opened it had already
            // flushed any open code.
            if (field != null)
            {
                switch (field)
                {
                    case "DESC":
                        // A later "Desc:" overwrites an earlier one; "Note:" text is read but not
                        // kept.
                        list.Description = value;
                        break;
                    case "REPR":
                        // An unreadable "Repr:" leaves Format null.
                        if (EdifactFormat.TryParse(value, out var format)) list.Format = format;
                        break;
                }
                field = null;
                return;
            }

            if (current == null) return;
            current.Description = value;
            // A code listed twice keeps its later name and description.
            list.Values[current.Code] = current;
            current = null;
        }
    }
}
