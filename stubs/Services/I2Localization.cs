// Stand-in for I2 Localization: ScriptLocalization reads the project's own language data (not the real plug-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Gives the English text of a term. The texts come from Language.csv beside the game's
    /// assembly: a header line "Term,English", then one term a line, CSV quoting rules.
    /// The file is read once, at the first call.
    /// </summary>
    public static class ScriptLocalization
    {
        private const string FileName = "Language.csv";

        private static readonly Lazy<Dictionary<string, string>> Texts =
            new Lazy<Dictionary<string, string>>(Load);

        /// <summary>The English text of the term; a missing term gives the term itself and a warning.</summary>
        public static string Get(string term)
        {
            if (string.IsNullOrEmpty(term))
            {
                Debug.LogWarning("Localization: asked for an empty term");
                return term;
            }

            string text;
            if (Texts.Value.TryGetValue(term, out text))
            {
                return text;
            }

            Debug.LogWarning("Localization: missing term '" + term + "'");
            return term;
        }

        private static Dictionary<string, string> Load()
        {
            var texts = new Dictionary<string, string>(StringComparer.Ordinal);
            string path = Path.Combine(AppContext.BaseDirectory, FileName);

            if (!File.Exists(path))
            {
                Debug.LogError("Localization: language data not found at " + path);
                return texts;
            }

            List<List<string>> records = ParseCsv(File.ReadAllText(path, Encoding.UTF8));

            // The first record is the header "Term,English".
            for (int i = 1; i < records.Count; i++)
            {
                List<string> fields = records[i];
                if (fields.Count < 2 || fields[0].Length == 0)
                {
                    Debug.LogWarning("Localization: skipping malformed record " + (i + 1) + " in " + FileName);
                    continue;
                }

                if (texts.ContainsKey(fields[0]))
                {
                    Debug.LogWarning("Localization: term '" + fields[0] + "' is listed twice; the first text is kept");
                    continue;
                }

                texts.Add(fields[0], fields[1]);
            }

            return texts;
        }

        /// <summary>
        /// Splits CSV text into records of fields. A quoted field may hold commas, doubled quotes
        /// and line breaks. Blank lines are skipped.
        /// </summary>
        private static List<List<string>> ParseCsv(string content)
        {
            var records = new List<List<string>>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false;
            bool fieldStarted = false;
            int i = 0;

            if (content.Length > 0 && content[0] == '\uFEFF')
            {
                i = 1;
            }

            for (; i < content.Length; i++)
            {
                char c = content[i];

                if (inQuotes)
                {
                    if (c == '"')
                    {
                        if (i + 1 < content.Length && content[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else if (c == '\r' && i + 1 < content.Length && content[i + 1] == '\n')
                    {
                        // A line break inside a field is kept as a plain '\n'.
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }

                switch (c)
                {
                    case '"':
                        inQuotes = true;
                        fieldStarted = true;
                        break;
                    case ',':
                        fields.Add(field.ToString());
                        field.Clear();
                        fieldStarted = true;
                        break;
                    case '\r':
                        break;
                    case '\n':
                        EndRecord(records, fields, field, fieldStarted);
                        fields = new List<string>();
                        fieldStarted = false;
                        break;
                    default:
                        field.Append(c);
                        fieldStarted = true;
                        break;
                }
            }

            EndRecord(records, fields, field, fieldStarted);
            return records;
        }

        private static void EndRecord(List<List<string>> records, List<string> fields, StringBuilder field, bool fieldStarted)
        {
            if (!fieldStarted && fields.Count == 0 && field.Length == 0)
            {
                return; // blank line
            }

            fields.Add(field.ToString());
            field.Clear();
            records.Add(fields);
        }
    }
}
