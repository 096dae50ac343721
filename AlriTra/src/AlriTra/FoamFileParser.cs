using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AlriTra.Common;
using Common.FoamFile;

namespace AlriTra
{
    /// <summary>
    /// Foam file item layout, as the trainer reads it: a kind line ("Silhouette name", "Pallet name",
    /// "Notch name", "Channel name", "Hole name"); for silhouettes and pallets "DRAWER n", "DRAWER-n",
    /// "POSITION-p", an optional "PARENT_POSITION-q" and "DESCRIPTION text"; for the others one
    /// "DRAWER n" line; then "ULC x y", "LRC x y" (inclusive corners) and one line per row: the number
    /// of pixel runs followed by offset/length pairs. Lines before the first item are the file's
    /// header.
    /// </summary>
    public static class FoamFileSupport
    {
        /// <summary>
        /// A pocket's tool id is its drawer number followed by its position (drawer 3, position 12 is
        /// 312), the same digits the trainer builds for a parent pocket.
        /// </summary>
        public static int ConvertFoamPositionToToolId(int position, int drawer)
        {
            return int.Parse(drawer.ToString(CultureInfo.InvariantCulture) + position.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The position of a pocket from its tool id: the digits after the drawer number (312 in
        /// drawer 3 is position 12).
        /// </summary>
        public static int ConvertToolIdToFoamPosition(int toolId, int drawer)
        {
            return int.Parse(toolId.ToString(CultureInfo.InvariantCulture).Substring(drawer.ToString(CultureInfo.InvariantCulture).Length), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A foam file read by Parser: its header lines and its items.
    /// </summary>
    public class ParsedFoamFile
    {
        public List<string> FileInfo = new List<string>();
        public List<FoamItemRoi> FoamItems = new List<FoamItemRoi>();
    }

    /// <summary>
    /// Reads and writes foam files (see FoamFileSupport for the layout). An item that cannot be read
    /// is kept with its ErrorDisplay set and the line it starts on.
    /// </summary>
    public class Parser
    {
        private static readonly Dictionary<string, FoamObject> Kinds = new Dictionary<string, FoamObject>
        {
            { "Silhouette", FoamObject.Silhouette },
            { "Pallet", FoamObject.Pallet },
            { "Notch", FoamObject.Notch },
            { "Channel", FoamObject.Channel },
            { "Hole", FoamObject.Hole }
        };

        public ParsedFoamFile ParseFoamFile(string fileName)
        {
            var result = new ParsedFoamFile();
            Encoding encoding = FileEncoding.GetFileEncoding(fileName);
            string[] lines = File.ReadAllLines(fileName, encoding);
            int i = 0;
            while (i < lines.Length)
            {
                string[] fields = lines[i].Split(new[] { ' ' }, 2);
                FoamObject kind;
                if (!Kinds.TryGetValue(fields[0], out kind))
                {
                    if (result.FoamItems.Count == 0)
                        result.FileInfo.Add(lines[i]);
                    i++;
                    continue;
                }
                var item = new FoamItemRoi { type = kind, id = fields.Length > 1 ? fields[1] : string.Empty, LineNumber = i + 1 };
                i++;
                try
                {
                    i++; // drawer name
                    if (kind == FoamObject.Silhouette || kind == FoamObject.Pallet)
                    {
                        i++; // drawer number
                        item.position = int.Parse(Value(lines[i++], "POSITION"), CultureInfo.InvariantCulture);
                        if (lines[i].StartsWith("PARENT_POSITION"))
                        {
                            item.parent = int.Parse(Value(lines[i++], "PARENT_POSITION"), CultureInfo.InvariantCulture);
                        }
                        string[] desc = lines[i++].Split(new[] { ' ' }, 2);
                        item.description = desc.Length > 1 ? desc[1] : string.Empty;
                    }
                    string[] ulc = lines[i++].Split(' ');
                    string[] lrc = lines[i++].Split(' ');
                    item.ulc = new XY { x = int.Parse(ulc[1], CultureInfo.InvariantCulture), y = int.Parse(ulc[2], CultureInfo.InvariantCulture) };
                    item.width = int.Parse(lrc[1], CultureInfo.InvariantCulture) - item.ulc.x + 1;
                    item.height = int.Parse(lrc[2], CultureInfo.InvariantCulture) - item.ulc.y + 1;
                    for (int row = 0; row < item.height; row++)
                    {
                        string[] data = lines[i++].Split(' ');
                        int count = int.Parse(data[0], CultureInfo.InvariantCulture);
                        var strips = new List<Strip>(count);
                        for (int s = 0; s < count; s++)
                        {
                            strips.Add(new Strip
                            {
                                offset = int.Parse(data[2 * s + 1], CultureInfo.InvariantCulture),
                                length = int.Parse(data[2 * s + 2], CultureInfo.InvariantCulture)
                            });
                        }
                        item.runCodes.Add(strips);
                    }
                }
                catch (Exception ex)
                {
                    item.ErrorDisplay = string.Format("{0} {1} (line {2}) could not be read: {3}", kind, item.id, item.LineNumber, ex.Message);
                    Log.Write(Log.Type.WARN, item.ErrorDisplay);
                    // go on at the next item
                    while (i < lines.Length && !Kinds.ContainsKey(lines[i].Split(' ')[0]))
                        i++;
                }
                result.FoamItems.Add(item);
            }
            return result;
        }

        private static string Value(string line, string key)
        {
            if (!line.StartsWith(key))
                throw new FormatException(string.Format("expected {0}, found \"{1}\"", key, line));
            return line.Split('-')[1].Trim();
        }

        public void WriteFoamFile(string fileName, List<string> fileInfo, List<FoamItemRoi> items, int drawer)
        {
            string dir = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(fileName, FoamFileText(fileInfo, items, drawer));
        }

        /// <summary>
        /// The same file written to a stream, which is left open at its end (the admin zips it).
        /// </summary>
        public void WriteFoamFile(Stream stream, List<string> fileInfo, List<FoamItemRoi> items, int drawer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(FoamFileText(fileInfo, items, drawer));
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string FoamFileText(List<string> fileInfo, List<FoamItemRoi> items, int drawer)
        {
            var sb = new StringBuilder();
            foreach (var line in fileInfo)
                sb.AppendLine(line);
            foreach (var item in items)
            {
                string kind = Kinds.First(k => k.Value == item.type).Key;
                sb.AppendLine(string.Format("{0} {1}", kind, item.id));
                sb.AppendLine(string.Format("DRAWER {0}", drawer));
                if (item.type == FoamObject.Silhouette || item.type == FoamObject.Pallet)
                {
                    sb.AppendLine(string.Format("DRAWER-{0}", drawer));
                    sb.AppendLine(string.Format("POSITION-{0}", item.position));
                    if (item.parent >= 0)
                        sb.AppendLine(string.Format("PARENT_POSITION-{0}", item.parent));
                    sb.AppendLine(string.Format("DESCRIPTION {0}", item.description));
                }
                sb.AppendLine(string.Format("ULC {0} {1}", item.ulc.x, item.ulc.y));
                sb.AppendLine(string.Format("LRC {0} {1}", item.ulc.x + item.width - 1, item.ulc.y + item.height - 1));
                foreach (var row in item.runCodes)
                {
                    sb.Append(row.Count);
                    foreach (var strip in row)
                        sb.Append(string.Format(" {0} {1}", strip.offset, strip.length));
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }
    }
}
