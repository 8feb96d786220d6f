/*
 * Parses an INI file once, in the constructor, into case-insensitive section and key dictionaries;
 * Get falls back to a default when either is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SOLRATIA.Tools.Data
{
    public class IniFile
    {
        public string File { get; }
        public Dictionary<string, Dictionary<string, string>> Sections { get; } = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string file)
        {
            File = Path.GetFullPath(file);
            Dictionary<string, string> section = null;
            foreach (var line in System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File) : new string[0])
            {
                var s = line.Trim();
                int i = s.IndexOf('=');
                // A repeated header starts a fresh dictionary, dropping earlier keys of that
                // section; key lines before any header, starting with ";" or with "=" first are
                // ignored, and a=b=c gives value b=c.
                if (s.StartsWith("[") && s.EndsWith("]")) Sections[s.Trim('[', ']')] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                else if (section != null && i > 0 && !s.StartsWith(";")) section[s.Substring(0, i).Trim()] = s.Substring(i + 1).Trim();
            }
        }

        public string Get(string section, string key, string def = "") =>
            Sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var value) ? value : def;
    }
}
