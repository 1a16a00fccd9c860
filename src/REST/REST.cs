/*
 * Routes each request to an overridable handler by how many URL segments it has: a GET with two
 * goes to list and with three to load, a POST with three to create and with four to update or
 * remove. Any other shape gets an empty byte array, as does every handler here, so a subclass
 * answers only the routes it overrides. GetUnicodeString and parseParam are shared helpers for
 * building responses and reading the query string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AutoAstro.REST
{
    class REST
    {

        public REST()
        {

        }

        /// <summary>
        /// With three segments url[2] is the id, and Convert.ToInt64 throws FormatException on a
        /// non-numeric id such as "abc". A four-segment GET returns an empty array.
        /// </summary>
        public byte[] answerGet(String[] url, String[] param)
        {
            switch (url.Length)
            {
                case 2:
                    {
                        return list(param);
                    }
                case 3:
                    {
                        return load(Convert.ToInt64(url[2]));
                    }

                case 4:
                    {
                        return new byte[0];
                    }

                default: return new byte[0];
            }
        }

        /// <summary>
        /// With four segments url[2] is the id and url[3] the action. The id goes through
        /// Convert.ToInt32, so an id above 2147483647 throws OverflowException although the
        /// handlers take Int64. An unknown action, or a three-segment path other than create,
        /// yields an empty array.
        /// </summary>
        public byte[] answerPost(String[] url, String data)
        {
            switch (url.Length)
            {
                case 2:
                    {
                        return new byte[0];
                    }
                case 3:
                    {
                        String action = url[2];
                        switch (action)
                        {
                            case "create":
                                {
                                    return create(data);
                                }
                            default:
                                {
                                    return new byte[0];
                                }
                        }
                    }

                case 4:
                    {
                        String action = url[3];
                        switch (action)
                        {
                            case "update":
                                {
                                    return update(Convert.ToInt32(url[2]), data);
                                }
                            case "remove":
                                {
                                    return (remove(Convert.ToInt32(url[2])));
                                }
                            default:
                                {
                                    return new byte[0];
                                }
                        }
                    }

                default: return new byte[0];
            }
        }

        protected virtual byte[] list(String[] param)
        {

            return new byte[0];
        }

        protected virtual byte[] load(Int64 id)
        {

            return new byte[0];
        }

        protected virtual byte[] update(Int64 id, String data)
        {

            return new byte[0];
        }

        protected virtual byte[] create(String data)
        {

            return new byte[0];
        }

        protected virtual byte[] remove(Int64 id)
        {
            return new byte[0];
        }

        protected String GetUnicodeString(string s)
        {
            StringBuilder newString = new StringBuilder();
            foreach (char c in s)
            {
                if (c > 127)
                {
                    newString.Append("\\u");
                    newString.Append(((int)c).ToString("x4"));
                }
                else
                {
                    newString.Append(c);
                }
            }
            return newString.ToString();
        }

        /// <summary>
        /// The array must have exactly two elements, the second being the query string; otherwise
        /// the dictionary comes back empty. Pairs that do not split into exactly one key and one
        /// value are skipped, and a repeated key keeps its first value, so "a=1&amp;b&amp;a=2"
        /// gives {a: 1}.
        /// </summary>
        protected Dictionary<String, String> parseParam(String[] parameters)
        {
            Dictionary<String, String> list = new Dictionary<String, String>();

            if (parameters.Length != 2) return list;

            char[] delimiterPair = { '&' };
            char[] delimiterChars = { '=' };
            String[] param = new String[2];

            // Key and value are unescaped after the split, so an encoded '&' or '=' stays in its value.
            foreach (String pair in parameters[1].Split(delimiterPair))
            {
                param = Array.ConvertAll(pair.Split(delimiterChars), Uri.UnescapeDataString);
                if (param.Length != 2) continue;
                if (list.ContainsKey(param[0])) continue;

                list.Add(param[0], param[1]);
            }


            return list;
        }

    }
}
