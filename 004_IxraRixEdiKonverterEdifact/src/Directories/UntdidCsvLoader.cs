/*
 * Builds an EdifactDirectory from semicolon-separated CSV files and optional code list listings in
 * one folder. Load reads messages, segments, composites and elements, and each file is located by
 * FindFile, which throws when the folder or the file is missing. LoadService does the same without
 * messages and takes its code lists from a UNSL listing. Rows with an existing key replace the
 * earlier entry, except message rows, which merge into one definition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// Reads the directories of a release folder into an
    /// <see cref="EdifactDirectory"/>: from <c>d01b</c> the messages, segments, composites,
    /// data elements and code lists, from <c>s3</c> the service directory of the
    /// UN/EDIFACT syntax.
    /// </summary>
    public class UntdidCsvLoader
    {
        /// <summary>
        /// The service code lists that the loader does not take from the UNSL listing.
        /// </summary>
        public static readonly IReadOnlySet<string> OpenServiceCodeLists =
            new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            {
                "0007", "0051", "0057", "0065"
            };

        /// <summary>
        /// The release names the CSV files and is stored upper-cased. For example, d01b looks for
        /// EDMD.d01b.csv and gives Release D01B. A file that is missing later in the sequence
        /// throws, and no directory is returned.
        /// </summary>
        public EdifactDirectory Load(string folder, string release = "d01b")
        {
            var directory = new EdifactDirectory { Release = release.ToUpperInvariant() };
            LoadMessages(directory, FindFile(folder, "EDMD", release));
            LoadSegments(directory, FindFile(folder, "EDSD", release));
            LoadComposites(directory, FindFile(folder, "EDCD", release));
            LoadElements(directory, FindFile(folder, "EDED", release));
            LoadCodeLists(directory, folder, release);
            return directory;
        }

        /// <summary>
        /// Reads the service directory of the UN/EDIFACT syntax: its segments (EDSD), composites
        /// (EDCD), data elements (EDED) and the service code lists.
        /// </summary>
        public EdifactDirectory LoadService(string folder, string release = "s3")
        {
            var directory = new EdifactDirectory { Release = release.ToUpperInvariant() };
            LoadSegments(directory, FindFile(folder, "EDSD", release));
            LoadComposites(directory, FindFile(folder, "EDCD", release));
            LoadElements(directory, FindFile(folder, "EDED", release));
            // Service code lists do not depend on the release, so any file whose name starts with
            // UNSL. is used.
            LoadServiceCodeLists(directory, folder);
            return directory;
        }

        /// <summary>
        /// Takes the service code lists from the first <c>UNSL.*</c> listing in the folder, except
        /// those in <see cref="OpenServiceCodeLists"/>.
        /// </summary>
        private static void LoadServiceCodeLists(EdifactDirectory directory, string folder)
        {
            var listing = Directory.EnumerateFiles(folder)
                .FirstOrDefault(f => Path.GetFileName(f).StartsWith("UNSL.", StringComparison.OrdinalIgnoreCase));
            if (listing == null) return;

            // Ids in OpenServiceCodeLists are left out, so AllowsCode accepts any value for those
            // elements because they have no list.
            foreach (var (id, list) in new UnclLoader().Load(listing))
                if (!OpenServiceCodeLists.Contains(id))
                    directory.CodeLists[id] = list;
        }

        /// <summary>
        /// Reads the code lists from the listing UNCL.&lt;Ausgabe&gt; in the release folder into the
        /// directory; a missing listing leaves the directory without code lists.
        /// </summary>
        private static void LoadCodeLists(EdifactDirectory directory, string folder, string release)
        {
            // The listing is named after the release without its leading "d", e.g. UNCL.01B.
            var suffix = release.TrimStart('d', 'D').ToUpperInvariant();
            var path = Directory.EnumerateFiles(folder)
                .FirstOrDefault(f => Path.GetFileName(f)
                    .Equals("UNCL." + suffix, StringComparison.OrdinalIgnoreCase));
            if (path == null) return;

            foreach (var (id, list) in new UnclLoader().Load(path))
                directory.CodeLists[id] = list;
        }

        /// <summary>
        /// Finds the CSV of the required kind, e.g. <c>EDMD.d01b.csv</c>; the file name is compared
        /// without regard to case.
        /// </summary>
        private static string FindFile(string folder, string kind, string release)
        {
            // The folder is checked on every call, so the first lookup in Load or LoadService
            // throws DirectoryNotFoundException before anything is read.
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException(string.Format(Texte.Verzeichnis_Fehlt, folder));

            // A missing file throws FileNotFoundException, which carries the expected name as its
            // file name.
            var pattern = $"{kind}.{release}.csv";
            return Directory.EnumerateFiles(folder)
                .FirstOrDefault(f =>
                    string.Equals(Path.GetFileName(f), pattern, StringComparison.OrdinalIgnoreCase))
                ?? throw new FileNotFoundException(
                    string.Format(Texte.Verzeichnis_DateiFehlt, folder, pattern), pattern);
        }

        private static IEnumerable<string[]> ReadRows(string path)
        {
            // Blank and whitespace-only lines are skipped. Every other line is split at each
            // semicolon with no quoting, so a line without one becomes a single cell and is
            // skipped by the row.Length < 2 checks.
            foreach (var line in File.ReadLines(path))
                if (line.Trim().Length > 0)
                    yield return line.Split(';');
        }

        /// <summary>
        /// Any cell that is not an integer, including an empty one, counts as 1. For example, " 9 "
        /// gives 9 and "" gives 1.
        /// </summary>
        private static int ParseCount(string raw) =>
            int.TryParse(raw.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 1;

        private static void LoadMessages(EdifactDirectory directory, string path)
        {
            foreach (var row in ReadRows(path))
            {
                if (row.Length < 2) continue;
                // The key is colon-separated into message id, version, release and agency,
                // followed by an optional segment group id at index 5. Keys with fewer than five
                // parts are skipped.
                var key = row[0].Split(':');
                if (key.Length < 5) continue;
                var messageId = key[0];
                if (messageId.Length == 0) continue;

                // Rows that share a message id build one definition. Each row overwrites version,
                // release and agency, so the values of the last row remain.
                if (!directory.Messages.TryGetValue(messageId, out var message))
                {
                    message = new MessageDefinition { Id = messageId };
                    directory.Messages[messageId] = message;
                }
                message.Version = key[1];
                message.Release = key[2];
                message.Agency = key[3];

                var groupId = key.Length > 5 ? key[5] : "";
                var entries = message.Entries;
                // A row without a group id sets the message name and adds top-level entries. A row
                // with one creates or reuses that group, sets its label and adds the entries
                // there.
                if (groupId.Length == 0)
                {
                    message.Name = row[1];
                }
                else
                {
                    if (!message.Groups.TryGetValue(groupId, out var group))
                    {
                        group = new SegmentGroup { Id = groupId };
                        message.Groups[groupId] = group;
                    }
                    group.Label = row[1];
                    entries = group.Entries;
                }

                // Cells from index 2 form triples of tag, status and maximum count, and an
                // incomplete trailing triple is ignored. For example, nine cells give triples at 2
                // and 5, and cell 8 is dropped.
                for (var i = 2; i + 2 < row.Length; i += 3)
                {
                    var tag = row[i].Trim();
                    if (tag.Length == 0) continue;
                    entries.Add(new MessageEntry
                    {
                        Tag = tag,
                        Status = row[i + 1].Trim(),
                        MaxOccurs = ParseCount(row[i + 2])
                    });
                }
            }
        }

        private static void LoadSegments(EdifactDirectory directory, string path)
        {
            foreach (var row in ReadRows(path))
            {
                if (row.Length < 2 || row[0].Trim().Length == 0) continue;
                // Each row creates a new definition that is stored under its tag, so a repeated
                // tag replaces the earlier segment instead of extending it.
                var segment = new SegmentDefinition { Tag = row[0].Trim() };
                segment.Name = row[1].Trim();
                // Cells from index 2 form groups of four: position, element id, status and maximum
                // count. For example, ten cells give groups at 2 and 6.
                for (var i = 2; i + 3 < row.Length; i += 4)
                {
                    var element = row[i + 1].Trim();
                    if (element.Length == 0) continue;
                    segment.Entries.Add(new SegmentEntry
                    {
                        Position = ParseCount(row[i]),
                        ElementId = element,
                        Status = row[i + 2].Trim(),
                        MaxOccurs = ParseCount(row[i + 3])
                    });
                }
                directory.Segments[segment.Tag] = segment;
            }
        }

        private static void LoadComposites(EdifactDirectory directory, string path)
        {
            foreach (var row in ReadRows(path))
            {
                if (row.Length < 2 || row[0].Trim().Length == 0) continue;
                var composite = new CompositeDefinition { Id = row[0].Trim() };
                composite.Name = row[1].Trim();
                for (var i = 2; i + 3 < row.Length; i += 4)
                {
                    var element = row[i + 1].Trim();
                    if (element.Length == 0) continue;
                    // A component whose representation in its fourth cell does not parse is
                    // dropped, while the composite itself is still stored.
                    if (!EdifactFormat.TryParse(row[i + 3], out var format)) continue;
                    composite.Entries.Add(new CompositeEntry
                    {
                        Position = ParseCount(row[i]),
                        ElementId = element,
                        Status = row[i + 2].Trim(),
                        Format = format
                    });
                }
                directory.Composites[composite.Id] = composite;
            }
        }

        private static void LoadElements(EdifactDirectory directory, string path)
        {
            foreach (var row in ReadRows(path))
            {
                if (row.Length < 2 || row[0].Trim().Length == 0) continue;
                // Rows whose second cell is not a valid representation are skipped entirely. The
                // change indicator and name fall back to empty when their cells are missing.
                if (!EdifactFormat.TryParse(row[1], out var format)) continue;
                directory.Elements[row[0].Trim()] = new ElementDefinition
                {
                    Id = row[0].Trim(),
                    Format = format,
                    ChangeIndicator = row.Length > 2 ? row[2].Trim() : "",
                    Name = row.Length > 3 ? row[3].Trim() : ""
                };
            }
        }
    }
}
