/*
 * Loads UI translations from INI files named lang.<code>.ini in a langs folder beside the program.
 * AvailableLangs scans that folder once and caches a map from code to Lang with a display name.
 * The current language comes from GlobalSettings, then the thread culture, then its parent
 * culture, then English. Translate loads and caches the current and English data on first use,
 * looks up a section/name pair in the current data and then in English, and otherwise returns the
 * upper-cased name. Setting Current saves the code and clears the cached current data so the next
 * Translate reloads it.
 */
using Common.Client.Settings;
using IniParser;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Common.Client
{
    /// <summary>
    /// Pairs a display name with its code; CompareTo orders languages by display name.
    /// </summary>
    public class Lang : IComparable
    {
        /// <summary>
        /// Built on the first AvailableLangs read and never rebuilt, so files added later are not
        /// seen while the process runs.
        /// </summary>
        static Dictionary<string, Lang> _langs;
        static IniData _defaultData;
        /// <summary>
        /// Null means the next Translate reloads it; the Current setter relies on this to switch
        /// languages.
        /// </summary>
        static IniData _langData;
        static readonly String LangsPath = Path.Combine(AppContext.BaseDirectory, "langs");

        public String Name;
        public String Code;

        private Lang(String name, String code)
        {
            this.Name = name;
            this.Code = code;
        }

        public static Dictionary<string, Lang> AvailableLangs
        {
            get
            {
                if (_langs == null)
                {
                    _langs = new Dictionary<string, Lang>();
                    // Find all langs in 'langs' directory, beside the program
                    if (Directory.Exists(LangsPath))
                    {
                        // Only files directly in the folder whose names match lang.*.ini are read.
                        foreach (String path in Directory.GetFiles(LangsPath, "lang.*.ini", SearchOption.TopDirectoryOnly))
                        {
                            // Any failure for one file, such as an unknown culture tag, an empty
                            // native name or a duplicate code from Add, is swallowed and that file
                            // is skipped.
                            try
                            {
                                // Captures the text between "lang." and ".ini", e.g.
                                // lang.pt-BR.ini gives pt-BR, which becomes the dictionary key in
                                // its original case.
                                Match match = new Regex(@"lang\.([a-zA-Z\-]+)\.ini").Match(path);
                                String code = match.Groups[1].Value;
                                string name = "";
                                // The two Chinese codes get fixed names; other codes use the
                                // culture's native name with its first letter upper-cased, e.g. fr
                                // gives français, then Français.
                                if ("zh-tw".Equals(code, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    name = "繁体中文";
                                }
                                else if ("zh-cn".Equals(code, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    name = "简体中文";
                                }
                                else
                                {
                                    name = CultureInfo.GetCultureInfoByIetfLanguageTag(code).NativeName;
                                    name = char.ToUpper(name[0]) + name.Substring(1);
                                }
                                _langs.Add(code, new Lang(name, code));
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                return _langs;
            }
        }

        public static String Current
        {
            set
            {
                GlobalSettings.Lang = value;
                _langData = null;
            }
            get
            {
                return _getCurrentLang();
            }
        }
        static String _getCurrentLang()
        {
            String lang = GlobalSettings.Lang;
            // Example: no saved setting, culture fr-CA and only lang.fr.ini present; fr-ca misses,
            // so the parent tag fr is tried and matches.
            if (String.IsNullOrEmpty(lang) || !AvailableLangs.ContainsKey(lang))
            {
                lang = Thread.CurrentThread.CurrentCulture.IetfLanguageTag.ToLower();
                if (!AvailableLangs.ContainsKey(lang) && Thread.CurrentThread.CurrentCulture.Parent != null)
                {
                    lang = Thread.CurrentThread.CurrentCulture.Parent.IetfLanguageTag;
                }
            }
            // Also catches a parent tag that is not available either.
            if (!AvailableLangs.ContainsKey(lang))
            {
                lang = _getDefaultLang();
            }
            return lang;
        }
        static String _getDefaultLang()
        {
            return "en"; //lang.en.ini
        }
        /// <summary>
        /// If the file for the code is missing, English is read instead; if that is missing too,
        /// empty data is returned so every lookup falls through to the upper-cased name.
        /// </summary>
        static IniData _getData(String isoLanguageName)
        {
            String filePath = Path.Combine(LangsPath, "lang." + isoLanguageName + ".ini");
            if (!File.Exists(filePath))
            {
                // Use english as default if file not found
                filePath = Path.Combine(LangsPath, "lang.en.ini");
                // Return empty Data if even default english data not found
                if (!File.Exists(filePath))
                {
                    return new IniData();
                }
            }
            FileIniDataParser parser = new FileIniDataParser();
            return parser.ReadFile(filePath, System.Text.Encoding.UTF8);
        }
        /**
         * Get the translated content for the section + name key
         * If current lang not found the key, will search in default lang (en),
         * and return the translated String.
         * If do not found the translated String, will return the key name in
         * uppercase
         */
        public static String Translate(String section, String name)
        {
            // Both datasets stay cached after their first load; only the current one is ever
            // reset, through the Current setter.
            if (_defaultData == null)
            {
                _defaultData = _getData(_getDefaultLang());
            }
            if (_langData == null)
            {
                _langData = _getData(_getCurrentLang());
            }

            // Result when neither dataset has the key, e.g. ("V1", "System") found nowhere gives
            // SYSTEM.
            String result = name.ToUpper();
            if (_langData[section] != null && _langData[section][name] != null)
            {
                result = _langData[section][name];
            }
            else if (_defaultData[section] != null && _defaultData[section][name] != null)
            {
                result = _defaultData[section][name];
            }
            // The placeholders are expanded in every result, the upper-cased fallback included.
            return result.Replace("%SPACE%", " ").Replace("%NEWLINE%", "\r\n");  // IniParser dislike space and newline characters
        }

        public override String ToString()
        {
            return Name;
        }

        public int CompareTo(object obj)
        {
            if (!(obj is Lang))
                throw new ArgumentException();
            // Throws ArgumentException for anything that is not a Lang, null included; otherwise
            // uses the culture-sensitive string comparison of the names.
            return this.Name.CompareTo(((Lang)obj).Name);
        }
    }
}
