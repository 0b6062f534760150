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
            // Unlike the I2 plug-in, which reads its language source assets, this stub takes every
            // text from this file, and a missing file throws at the first Get.
            string path = Path.Combine(AppContext.BaseDirectory, FileName);
            List<List<string>> records = ParseCsv(File.ReadAllText(path, Encoding.UTF8));

            // The first record is the header "Term,English".
            for (int i = 1; i < records.Count; i++)
            {
                List<string> fields = records[i];
                texts.Add(fields[0], fields[1]);
            }

            return texts;
        }

        /// <summary>
        /// Splits CSV text into records of fields. A quoted field may hold commas, doubled quotes
        /// and line breaks. A blank last line is skipped.
        /// </summary>
        private static List<List<string>> ParseCsv(string content)
        {
            var records = new List<List<string>>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false;
            bool fieldStarted = false;

            for (int i = 0; i < content.Length; i++)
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
