/*
 * Loads string translations from KML or XML content files, which may be gzip-compressed, and looks
 * them up with a fallback: current language, then default language, then the key itself.
 * TranslationPack holds one language as a key-to-text dictionary and remembers whether its source
 * was compressed. It can write the strings back as KML or as Android-style XML resources,
 * compressing again when the source was compressed. Until an initialize method has run,
 * Lang.getText returns keys unchanged.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Snippets
{
    static class Lang
    {
        public static TranslationPack defaultLanguage;
        public static TranslationPack currentLanguage;



        static public void initializeKML(string englishFilename, string defaultLangFilename)
        {
            Lang.defaultLanguage = new TranslationPack();
            Lang.defaultLanguage.loadFromKML(englishFilename);

            Lang.currentLanguage = new TranslationPack();
            Lang.currentLanguage.loadFromKML(defaultLangFilename);

        }

        static public void initializeXML(string englishFilename, string defaultLangFilename)
        {
            Lang.defaultLanguage = new TranslationPack();
            Lang.defaultLanguage.loadFromXML(englishFilename);

            Lang.currentLanguage = new TranslationPack();
            Lang.currentLanguage.loadFromXML(defaultLangFilename);

        }
        /// <summary>
        /// An empty translation counts as missing: a key mapped to "" in the current pack falls
        /// through to the default pack, and then to the key.
        /// </summary>
        static public string getText(string key)
        {
            string s;
            if (Lang.currentLanguage != null)
            {
                s = Lang.currentLanguage.getText(key);
                if (!string.IsNullOrEmpty(s)) return s;

            }
            if (Lang.defaultLanguage != null)
            {
                s = Lang.defaultLanguage.getText(key);
                if (!string.IsNullOrEmpty(s)) return s;

            }
            //just return the key, why not?
            return key;
        }
    }

    class TranslationPack
    {
        protected Dictionary<string, string> translation = new Dictionary<string, string>();

        /// <summary>
        /// Set when a load finds gzip data, so the save methods write compressed output to match.
        /// </summary>
        bool wasCompressed = false;

        /// <summary>
        /// Clears the dictionary first, so a failed load leaves it empty; returns false when the
        /// file is absent or no tree is built. Later nodes with the same key overwrite earlier
        /// ones.
        /// </summary>
        public bool loadFromKML(string fn)
        {
            translation.Clear();
            wasCompressed = false;


            MemoryStream ms = FileIO.readContentFile(fn);
            if (ms == null) return false;

            if (GZipTools.isCompressedStream(ms))
            {
                wasCompressed = true;

                ms = GZipTools.getDecompressedStream(ms);

            }

            KMLTree tree = KMLTree.createKMLTree(ms);

            if (tree == null) return false;

            // Each returned node becomes one entry: string values are stored as they are, and byte
            // values are decoded as UTF-8.
            List<KMLTree> children = tree.findAll(null);
            foreach (KMLTree t in children)
            {
                object value = t.getValue();
                if (value is string)
                {
                    translation[t.getKey()] = (value as string);
                }
                else
                {
                    byte[] bytes = (value as byte[]);
                    translation[t.getKey()] = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                }
            }

            return true;
        }

        /// <summary>
        /// Any failure, such as a missing file, bad XML or a string element without a name
        /// attribute, returns false, leaving the dictionary empty or partly filled. Every string
        /// element anywhere in the document is read.
        /// </summary>
        public bool loadFromXML(string fn, bool replaceCRonName=true)
        {
            translation.Clear();

            try
            {



                wasCompressed = false;

                MemoryStream ms = FileIO.readContentFile(fn);
                if (ms == null) throw new System.IO.FileNotFoundException(fn);

                if (GZipTools.isCompressedStream(ms))
                {
                    wasCompressed = true;

                    ms = GZipTools.getDecompressedStream(ms);

                }

                byte[] bytes = ms.ToArray();

                string s = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                System.Xml.Linq.XDocument xmlDoc = System.Xml.Linq.XDocument.Parse(s);

                var strings = xmlDoc.Descendants("string");
                foreach (var st in strings)
                {
                    string name = st.Attribute("name").Value;
                    string value = st.Value;

                    // A literal backslash followed by n becomes a newline; in values, backslash-t
                    // also becomes a tab, so the text "a\nb" turns into "a", newline, "b". Names
                    // get only the newline rule, and only when replaceCRonName is true.
                    if (replaceCRonName)
                    {
                        name = name.Replace("\\n", "\n");
                    }
                    value = value.Replace("\\n", "\n");
                    value = value.Replace("\\t", "\t");

                    translation[name] = value;

                }
                return true;
            }
            catch
            {
                return false;
            }



        }

        /**
         * if it returns NULL, it means that the key wasn't present
         */
        public string getText(string key)
        {
            // A null key gives "" rather than null, so Lang.getText falls through both packs and
            // returns the null key.
            if (key == null) return "";
            string s;
            if (translation.TryGetValue(key, out s))
            {
                return s;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Remove then Add replaces an existing value; a null key throws.
        /// </summary>
        public void setText(string key, string value)
        {
            translation.Remove(key);
            translation.Add(key, value);
        }

        public void removeText(string key)
        {
            translation.Remove(key);
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it affect this pack.
        /// </summary>
        public Dictionary<string, string> getRawDictionary()
        {
            return translation;
        }

        /// <summary>
        /// Writes every entry through writeBinaryProperty, compresses when the loaded source was
        /// compressed, and always reports true.
        /// </summary>
        public bool saveAsKML(string fn)
        {
            MemoryStream ms = new MemoryStream();
            KMLWriter kmlWriter = new KMLWriter(ms);

            foreach (string key in translation.Keys)
            {
                kmlWriter.writeBinaryProperty(key, translation[key]);
            }

            if (wasCompressed)
            {
                ms = GZipTools.getCompressedStream(ms);
            }

            //write to the local file 
            FileIO.writeLocalFile(fn, ms);

            return true;
        }
        /// <summary>
        /// Appends the bytes cpp.stringToBytes returns for str.
        /// </summary>
        private void writeToMS(MemoryStream ms, string str)
        {
            byte[] b = cpp.stringToBytes(str);
            ms.Write(b, 0, b.Length);
        }
        /// <summary>
        /// SecurityElement.Escape turns &amp;, &lt;, &gt;, quotes and apostrophes into entities.
        /// Newlines and tabs are written as real characters, not turned back into the backslash
        /// escapes that loadFromXML expands.
        /// </summary>
        public bool saveAsXML(string fn)
        {
            MemoryStream ms = new MemoryStream();

            writeToMS(ms, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            writeToMS(ms, "<resources>\n");
            // write to MS

            foreach (string key in translation.Keys)
            {
                writeToMS(ms, string.Format("\t<string name=\"{0}\">{1}</string>\n", System.Security.SecurityElement.Escape(key), System.Security.SecurityElement.Escape(translation[key])));
            }

            writeToMS(ms, "</resources>\n");

            if (wasCompressed)
            {
                ms = GZipTools.getCompressedStream(ms);
            }

            //write to the local file 
            FileIO.writeLocalFile(fn, ms);

            return true;
        }
    }
}
