/*
 * Keeps named values as strings in a dictionary. The typed setters write invariant-culture text,
 * and the typed getters parse it back, falling back to a default when the key is missing or the
 * text does not parse. Read and Write convert the dictionary to and from "key=value" lines,
 * escaping backslashes and line breaks. LoadFromFile and SaveToFile put that text in the
 * application's user isolated storage and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;

namespace RENNONEX.Core.Serialization
{
    /// <summary>
    /// Named values kept as text, one "key=value" line each: the player's data in isolated storage and the replies of the casino server.
    /// </summary>
    public class PersistentContainer
    {
        /// <summary>
        /// Keys are case-sensitive, and a second write to a key replaces the first.
        /// </summary>
        private Dictionary<string, string> values = new Dictionary<string, string>();

        #region String

        public void AsString(string key, string value)
        {
            // A null value is stored as "", so only a missing key makes AsString return null.
            values[key] = value ?? "";
        }

        public string AsString(string key)
        {
            // Null for a missing key.
            return AsStringDef(key, null);
        }

        public string AsStringDef(string key, string def)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                return value;
            }
            return def;
        }

        #endregion

        #region Integer

        public void AsInteger(string key, int value)
        {
            // Invariant culture makes the stored digits the same on every device locale, so a
            // value such as -1234 reads back unchanged.
            values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public int AsInteger(string key)
        {
            return AsIntegerDef(key, 0);
        }

        public int AsIntegerDef(string key, int def)
        {
            int value;
            // A missing key passes null to TryParse, which fails and gives def.
            // NumberStyles.Integer accepts a sign and surrounding white space, so " -7 " reads as
            // -7 and "12a" gives def.
            if (int.TryParse(AsString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return def;
        }

        #endregion

        #region Boolean

        public void AsBoolean(string key, bool value)
        {
            values[key] = value ? "1" : "0";
        }

        public bool AsBoolean(string key)
        {
            return AsBooleanDef(key, false);
        }

        public bool AsBooleanDef(string key, bool def)
        {
            // Only "1" and "0" count as booleans; text such as "true" gives def.
            switch (AsString(key))
            {
                case "1":
                    return true;
                case "0":
                    return false;
            }
            return def;
        }

        #endregion

        #region Float

        public void AsFloat(string key, float value)
        {
            // The "R" round-trip format lets AsFloatDef parse back the same float that was
            // written.
            values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public float AsFloatDef(string key, float def)
        {
            float value;
            if (float.TryParse(AsString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return def;
        }

        #endregion

        #region DateTime

        public void AsDateTime(string key, DateTime value)
        {
            // The "o" format keeps the DateTimeKind, and RoundtripKind in AsDateTimeDef restores
            // it.
            values[key] = value.ToString("o", CultureInfo.InvariantCulture);
        }

        public DateTime AsDateTime(string key)
        {
            return AsDateTimeDef(key, DateTime.MinValue);
        }

        public DateTime AsDateTimeDef(string key, DateTime def)
        {
            DateTime value;
            if (DateTime.TryParse(AsString(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                return value;
            }
            return def;
        }

        #endregion

        #region TimeSpan

        public void AsTimeSpan(string key, TimeSpan value)
        {
            // The "c" format writes, for example, 1 day and 2 hours as "1.02:00:00", which
            // TimeSpan.TryParse reads back.
            values[key] = value.ToString("c", CultureInfo.InvariantCulture);
        }

        public TimeSpan AsTimeSpan(string key)
        {
            return AsTimeSpanDef(key, TimeSpan.Zero);
        }

        public TimeSpan AsTimeSpanDef(string key, TimeSpan def)
        {
            TimeSpan value;
            if (TimeSpan.TryParse(AsString(key), CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return def;
        }

        #endregion

        #region Reading & writing

        /// <summary>
        /// Reads "key=value" lines; a backslash in a value escapes a line break ("\n", "\r") or itself ("\\").
        /// </summary>
        internal void Read(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // The split is at the first '=', so a value may contain '=' but a key cannot. A
                // line without '=' or starting with it is skipped.
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    // Double backslashes become \0 first, so an escaped backslash followed by n is
                    // not read as a line break. For example, the stored text a\\nb becomes a, a
                    // backslash, n, b. Existing keys are overwritten and other keys stay, so Read
                    // merges rather than replaces.
                    values[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\\\", "\0").Replace("\\n", "\n").Replace("\\r", "\r").Replace("\0", "\\");
                }
            }
        }

        internal void Write(TextWriter writer)
        {
            foreach (KeyValuePair<string, string> item in values)
            {
                // Backslashes are doubled before line breaks are escaped, so the backslashes those
                // escapes add are not doubled again.
                writer.WriteLine(item.Key + "=" + item.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
            }
        }

        public bool LoadFromFile(string fileName)
        {
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file returns false without touching the values.
                    if (!storage.FileExists(fileName))
                    {
                        return false;
                    }
                    using (StreamReader reader = new StreamReader(storage.OpenFile(fileName, FileMode.Open, FileAccess.Read)))
                    {
                        Read(reader);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Lines read before an error stay in the dictionary.
                return false;
            }
        }

        public bool SaveToFile(string fileName)
        {
            try
            {
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                using (StreamWriter writer = new StreamWriter(storage.OpenFile(fileName, FileMode.Create, FileAccess.Write)))
                {
                    Write(writer);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
