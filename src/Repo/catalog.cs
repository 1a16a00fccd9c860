/*
 * Looks up the right ascension and declination of a named deep-sky object in the SAC table.
 * listSac first rewrites NGC, IC and M designations into a space-padded form. It then matches the
 * result against either the OBJECT or the OTHER column and returns the first row's RA and DEC as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

//Converts DSO designation to readable format, DB have some strange format for OBJECTS. Ocassionally will be more complex and supports more number types
namespace AutoAstro.Repo
{
    class catalog
    {
        private SQLiteConnection conn;

        public catalog(SQLiteConnection conn)
        {
            this.conn = conn;
        }

        public Object list(Dictionary<string, string> param)
        {
            // Without an object key the result is an empty byte array rather than a dictionary.
            if (!param.ContainsKey("object"))
            {
                return new byte[0];
            }

            return listSac(param["object"]);

        }

        private Object listSac(string obj)
        {
            // Only letters, optional whitespace and digits match. "ngc 224" becomes "NGC  224",
            // with the number right-aligned in five places, and "m42" becomes "M  42", with four
            // places. Any other input, or another prefix, is searched as typed.
            Regex regex = new Regex(@"^([a-z]+)\s*(\d+)$", RegexOptions.IgnoreCase);
            MatchCollection mc = regex.Matches(obj);
            if (mc.Count == 1)
            {
                GroupCollection matched = mc[0].Groups;
                switch (matched[1].ToString().ToUpper())
                {
                    case "NGC":
                    case "IC":
                        {
                            obj = String.Format("{0}{1,5}", matched[1].ToString().ToUpper(), matched[2]);
                            break;
                        }
                    case "M":
                        {
                            obj = String.Format("M{0,4}", matched[2]);
                            break;
                        }
                }
            }

            using (SQLiteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * from SAC WHERE OBJECT = @object or OTHER = @object limit 1";

                cmd.Parameters.Add(new SQLiteParameter("@object", obj));
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    Dictionary<string, string> ret = new Dictionary<string, string>();
                    // With no matching row the dictionary stays empty.
                    if (rdr.Read())
                    {
                        ret["ra"] = rdr["RA"].ToString();
                        ret["dec"] = rdr["DEC"].ToString();
                    }

                    return ret;
                }
            }
        }
    }
}
