// Stand-in for the nom.tam.fits library, which no package registry serves here: only the members that
// src/Program.cs calls. It reads the first header of a FITS file, which stays open until Close, and gives its
// cards' values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace nom.tam.fits
{
    public class Fits
    {
        private readonly String path;
        private readonly BinaryReader file;

        public Fits(String path)
        {
            this.path = path;
            file = new BinaryReader(File.OpenRead(path));
        }

        // Reads the first header, 80-character cards in 2880-byte blocks up to END: an ImageHDU for a
        // primary image header (SIMPLE = T), a BasicHDU otherwise.
        public BasicHDU ReadHDU()
        {
            Header header = new Header();
            for (byte[] block = file.ReadBytes(2880); block.Length == 2880; block = file.ReadBytes(2880))
            {
                for (int i = 0; i < 2880; i += 80)
                {
                    String card = Encoding.ASCII.GetString(block, i, 80);
                    if (card.Substring(0, 8).Trim() == "END")
                    {
                        return header.GetStringValue("SIMPLE") == "T" ? new ImageHDU(header) : new BasicHDU(header);
                    }
                    header.Add(card);
                }
            }
            throw new IOException("No END card in the first header of " + path);
        }

        public void Close()
        {
            file.Close();
        }
    }

    public class BasicHDU
    {
        public Header Header { get; private set; }

        public BasicHDU(Header header)
        {
            Header = header;
        }
    }

    public class ImageHDU : BasicHDU
    {
        public ImageHDU(Header header) : base(header)
        {
        }
    }

    public class Header
    {
        private readonly Dictionary<String, String> values = new Dictionary<String, String>();

        // A value card has "= " in columns 9-10; a string value stands in quotes, with '' for a quote,
        // and anything after '/' outside them is a comment. The first card of a key is kept.
        internal void Add(String card)
        {
            String key = card.Substring(0, 8).Trim();
            if (card.Substring(8, 2) != "= " || values.ContainsKey(key)) return;

            String value = card.Substring(10).Trim();
            if (value.StartsWith("'"))
            {
                StringBuilder text = new StringBuilder();
                for (int i = 1; i < value.Length; i++)
                {
                    if (value[i] == '\'')
                    {
                        if (i + 1 == value.Length || value[i + 1] != '\'') break;
                        i++;
                    }
                    text.Append(value[i]);
                }
                value = text.ToString().TrimEnd();
            }
            else if (value.Contains("/"))
            {
                value = value.Substring(0, value.IndexOf('/')).Trim();
            }
            values[key] = value;
        }

        // The card's value without quotes, or null where the header has no such card.
        public String GetStringValue(String key)
        {
            String value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
