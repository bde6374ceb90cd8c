/*
 * Keeps a static table of cultures, each with its own name-to-text dictionary, and resolves text
 * for the system's language. Initialize clears the table and registers "en" as the default
 * culture, plus "de". Strings are then added per culture. A lookup falls back from the requested
 * culture to the default culture and then to the key itself. Helpers build per-language texture
 * paths and adapt text to the characters a SpriteFont can draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.Localization
{
    public class AppCulture
    {
        private string culture;
        private System.Globalization.CultureInfo info;

        private Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>
        /// The CultureInfo constructor throws for a culture name it does not recognise, so
        /// registration fails for such a name.
        /// </summary>
        public AppCulture(string culture)
        {
            this.culture = culture;
            this.info = new System.Globalization.CultureInfo(culture);
        }

        public void AddLocalizedString(string name, string text)
        {
            // Dictionary.Add throws if the name was already added to this culture.
            strings.Add(name, text);
        }

        /// <summary>
        /// An empty string marks a missing entry, and GetLocalizedString relies on it to fall back.
        /// A text that is stored as empty therefore also falls back.
        /// </summary>
        public string GetLocalizedString(string name)
        {
            string value;
            if (strings.TryGetValue(name, out value))
            {
                return value;
            }
            return "";
        }

        public string Culture
        {
            get { return culture; }
        }

        public System.Globalization.CultureInfo CultureInfo
        {
            get { return info; }
        }

    }

    public class MultiLanguageSupport
    {
        private static Dictionary<string, AppCulture> cultures = new Dictionary<string, AppCulture>();
        private static string defaultCulture = "";

        protected static bool SupportsCulture(string culture)
        {
            return cultures.ContainsKey(culture);
        }

        /// <summary>
        /// Only the two-letter language is used. A system culture of de-AT gives "de", which is
        /// registered. A culture of fr-FR gives "fr", which is not registered, so the default "en"
        /// is returned. Before Initialize the default is still "".
        /// </summary>
        public static string CurrentCultureName
        {
            get
            {
                string current = "en";
                System.Globalization.CultureInfo c = System.Globalization.CultureInfo.CurrentCulture;
                if (c != null)
                {
                    current = c.TwoLetterISOLanguageName;
                }
                if (!SupportsCulture(current))
                {
                    return defaultCulture;
                }
                return current;
            }
        }

        public static AppCulture CurrentCulture
        {
            get
            {
                AppCulture result = null;
                cultures.TryGetValue(CurrentCultureName, out result);
                return result;
            }
        }
        
        /// <summary>
        /// Registering an existing name again replaces its AppCulture and drops every string
        /// already added to it.
        /// </summary>
        public static void RegisterCultureSupport(string culture, bool isDefault)
        {
            AppCulture appCulture = new AppCulture(culture);
            cultures[culture] = appCulture;

            if (isDefault)
            {
                defaultCulture = culture;
            }
        }       

        public static void Initialize()
        {
            // Clearing first means repeated calls start from an empty table. Strings must be added
            // after Initialize.
            UnInitialize();

            MultiLanguageSupport.RegisterCultureSupport("en", true);
            MultiLanguageSupport.RegisterCultureSupport("de", false);
        }

        public static void UnInitialize()
        {
            cultures.Clear();


        }

        /// <summary>
        /// With root "Textures" and current culture "de", the result is "Textures/de/name". An
        /// empty root gives "de/name".
        /// </summary>
        public static string FormatLocalizedTexture(string root, string name)
        {
            if (root == "")
            {
                return CurrentCultureName + "/" + name;
            }
            return root + "/" + CurrentCultureName + "/" + name;
        }



        /// <summary>
        /// Strings for a culture that is not registered are silently dropped.
        /// </summary>
        public static void AddLocalizedString(string culture, string name, string value)
        {
            AppCulture c;
            if (cultures.TryGetValue(culture, out c))
            {
                c.AddLocalizedString(name, value);
            }
        }

        /// <summary>
        /// A missing "de" entry falls back to "en", and if both are missing the key itself is
        /// returned. An unregistered culture returns the key without trying the default.
        /// </summary>
        public static string GetLocalizedString(string culture, string name)
        {
            string value = name;
            AppCulture c;

            if (cultures.TryGetValue(culture, out c))
            {
                
                value = c.GetLocalizedString(name);
                if (value == "")
                {
                    if (cultures.TryGetValue(defaultCulture, out c))
                    {
                        value = c.GetLocalizedString(name);
                    }
                }
                if (value == "")
                {
                    return name;
                }
                return value;

            }
            return value;
        }

        public static string GetLocalizedString(string name)
        {
            return GetLocalizedString(CurrentCultureName, name);
        }

        public static string[] GetLocalizedStringList(string name)
        {
            return GetLocalizedString(name).Split(new string[] { "\n" }, StringSplitOptions.None);
        }

        /// <summary>
        /// The arguments fill the placeholders before the text is split into lines at "\n".
        /// </summary>
        public static string[] GetLocalizedStringList(string name, string[] args)
        {
            return string.Format(GetLocalizedString(name), args).Split(new string[]{"\n"}, StringSplitOptions.None);
        }


        /// <summary>
        /// Each character the font lacks, and each whitespace character, is replaced by "." so the
        /// length stays the same. For example, a space used as group separator in "1 234,5" gives
        /// "1.234,5".
        /// </summary>
        public static string FormatNumber(float number, SpriteFont font, string format)
        {
            string s = number.ToString(format, MultiLanguageSupport.CurrentCulture.CultureInfo);
            for (int i = 0; i < s.Length; i++)
            {
                if (!font.Characters.Contains(s[i]) || Convert.ToString(s[i]).Trim() == "")
                {
                    s = s.Remove(i, 1);
                    s = s.Insert(i, ".");
                }
            }

            return s;
        }

        /// <summary>
        /// Unusable characters are removed instead of replaced. The index only advances past a kept
        /// character, because a removal shifts the next character into position i.
        /// </summary>
        public static string CheckString(string s, SpriteFont font)
        {
            int i = 0;
            while (i < s.Length)
            {
                if (!font.Characters.Contains(s[i]) || Convert.ToString(s[i]).Trim() == "")
                {
                    s = s.Remove(i, 1);
                }
                else
                {
                    i++;
                }
            }

            return s;
        }
    }
}
