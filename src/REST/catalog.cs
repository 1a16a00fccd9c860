using AutoAstro.Repo;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Text;


namespace AutoAstro.REST
{
    //   REST class for accesing catalog repository

    class catalog : REST
    {
        Repo.catalog repo;

        public catalog(SQLiteConnection conn) : base()
        {
            repo = new Repo.catalog(conn);
        }

        // returns coordinates of the requested catalog object in JSON format.
        protected override byte[] list(String[] param)
        {
            // The parsed query is passed through, so the lookup needs ?object=, for example
            // "?object=M42".
            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(repo.list(this.parseParam(param)))));
        }


        
    }
}
