// Stands in for the game's server (a plain in-process stand-in): the master tables it hands out.
// Reads every file of the master folder once (TSV text, row 0 = header), keeps the rows for the
// replies that need them, and packs the files as the UpdateMaster zip; also the game's own
// m_character_evolve (Resources/PreloadMaster), which is not zipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    internal sealed class MasterRow
    {
        private readonly Dictionary<string, int> columns;
        private readonly string[] cells;

        public MasterRow(Dictionary<string, int> columns, string[] cells)
        {
            this.columns = columns;
            this.cells = cells;
        }

        public string Str(string column)
        {
            int i;
            if (!columns.TryGetValue(column, out i) || i >= cells.Length)
            {
                return string.Empty;
            }
            return cells[i].Trim();
        }

        public int Int(string column, int fallback = 0)
        {
            int value;
            return int.TryParse(Str(column), out value) ? value : fallback;
        }
    }

    internal sealed class Masters
    {
        private const string EntryPrefix = "./masterfiles/";

        private readonly Dictionary<string, List<MasterRow>> tables = new Dictionary<string, List<MasterRow>>();

        public string Version { get; }
        public string ZipBase64 { get; }

        public Masters(string masterDir)
        {
            var files = new List<KeyValuePair<string, byte[]>>();
            if (!string.IsNullOrEmpty(masterDir) && Directory.Exists(masterDir))
            {
                foreach (string path in Directory.GetFiles(masterDir).OrderBy(p => Path.GetFileName(p), StringComparer.Ordinal))
                {
                    files.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(path), File.ReadAllBytes(path)));
                }
            }

            foreach (var file in files)
            {
                tables[Path.GetFileNameWithoutExtension(file.Key)] = Parse(Encoding.UTF8.GetString(file.Value));
            }
            // The level cap of each awakening ships with the game (Resources/PreloadMaster beside the masters), not in the zip.
            string evolve = Path.Combine(masterDir ?? string.Empty, "..", "Resources", "PreloadMaster", "m_character_evolve.txt");
            if (File.Exists(evolve))
            {
                tables["m_character_evolve"] = Parse(File.ReadAllText(evolve));
            }
            Version = MakeVersion(files);
            ZipBase64 = Convert.ToBase64String(MakeZip(files));
        }

        /// <summary>The heroes of m_hero: what a gacha draws, each as likely as the others, and whose souls a search finds.</summary>
        internal List<MasterRow> Heroes()
        {
            return Rows("m_hero").Where(r => r.Int("hero_id", -1) >= 0).ToList();
        }

        public IReadOnlyList<MasterRow> Rows(string table)
        {
            List<MasterRow> rows;
            return tables.TryGetValue(table, out rows) ? rows : new List<MasterRow>();
        }

        private static List<MasterRow> Parse(string text)
        {
            var lines = new List<string[]>();
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] cells = line.Split('\t');
                    if (cells.Any(c => c.Trim().Length > 0))
                    {
                        lines.Add(cells);
                    }
                }
            }

            var rows = new List<MasterRow>();
            if (lines.Count == 0)
            {
                return rows;
            }
            var columns = new Dictionary<string, int>();
            for (int i = 0; i < lines[0].Length; i++)
            {
                string name = lines[0][i].Trim().TrimStart('\uFEFF');
                if (!columns.ContainsKey(name))
                {
                    columns.Add(name, i);
                }
            }
            for (int i = 1; i < lines.Count; i++)
            {
                rows.Add(new MasterRow(columns, lines[i]));
            }
            return rows;
        }

        private static string MakeVersion(List<KeyValuePair<string, byte[]>> files)
        {
            using (var sha = SHA1.Create())
            {
                foreach (var file in files)
                {
                    byte[] name = Encoding.UTF8.GetBytes(file.Key + "\n");
                    sha.TransformBlock(name, 0, name.Length, null, 0);
                    sha.TransformBlock(file.Value, 0, file.Value.Length, null, 0);
                }
                sha.TransformFinalBlock(new byte[0], 0, 0);
                return BitConverter.ToString(sha.Hash, 0, 8).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        // Written to a seekable stream, so each local header carries the sizes (no data descriptor).
        private static byte[] MakeZip(List<KeyValuePair<string, byte[]>> files)
        {
            using (var buffer = new MemoryStream())
            {
                using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files)
                    {
                        ZipArchiveEntry entry = zip.CreateEntry(EntryPrefix + file.Key, CompressionLevel.Optimal);
                        using (Stream stream = entry.Open())
                        {
                            stream.Write(file.Value, 0, file.Value.Length);
                        }
                    }
                }
                return buffer.ToArray();
            }
        }
    }
}
