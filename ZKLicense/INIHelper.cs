using System;
using System.IO;

namespace ZKLicense
{
    /// <summary>
    /// Reads values from an INI file ([Section] then Key=Value lines).
    /// </summary>
    public class INIHelper
    {
        private readonly string path;

        public INIHelper(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The value of key in section, or an empty string when the file, section or key is missing.
        /// </summary>
        public string ReadValue(string section, string key)
        {
            if (!File.Exists(path))
                return string.Empty;

            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).Trim();
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(eq + 1).Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The installed edition's number, kept as LicenseType under Startup Options in cfg.ini
        /// beside the executable; -1 when it is missing or not a number.
        /// </summary>
        public static int getConfigLicenseType()
        {
            INIHelper config = new INIHelper(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cfg.ini"));
            int type;
            return int.TryParse(config.ReadValue("Startup Options", "LicenseType"), out type) ? type : -1;
        }
    }
}
