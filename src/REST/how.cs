/*
 * Exposes the how repository through the base class routing, turning each request into one
 * repository call and its result into ASCII-escaped JSON encoded as UTF-8.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace AutoAstro.REST
{
    //   REST class for accesing repository and working with how entities

    class how : REST
    {
        protected Repo.how repo;

        public how(SQLiteConnection conn) : base()
        {
            repo = new Repo.how(conn);
        }

        // returns list of how entities in JSON format.
        //  GET ./api/how  
        protected override byte[] list(String[] param)
        {
            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(repo.list())));
        }

        //  GET ./api/how/id  
        protected override byte[] load(Int64 id)
        {
            // A missing id makes the repository return null, which serializes to the JSON literal
            // null.
            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(repo.load(id))));
        }

        //  POST ./api/how/id/update  - update
        protected override byte[] update(Int64 id, String data)
        {
            // The id from the URL is not passed on; the row updated is the one named by the id
            // field in the JSON body.
            Entity.how t = JsonConvert.DeserializeObject<Entity.how>(data);

            Dictionary<string, Object> ret = new Dictionary<string, Object>();
            // repo.update returns 0 after an SQLite error, so the id tells failure apart, since
            // status is 200 in both cases.
            ret.Add("id", repo.update(t));
            ret.Add("status", 200);

            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(ret)));
        }

        //  POST ./api/how/create  - create
        protected override byte[] create(String data)
        {
            Entity.how t = JsonConvert.DeserializeObject<Entity.how>(data);

            Dictionary<string, Object> ret = new Dictionary<string, Object>();
            // The id is the new rowid, or 0 after an SQLite error.
            ret.Add("id", repo.create(t));
            ret.Add("status", 200);

            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(ret)));
        }

        //  POST ./api/how/id/remove  - remove
        protected override byte[] remove(Int64 id)
        {
            // Status 500 after an SQLite error.
            bool removed = repo.remove(id);

            Dictionary<string, Object> ret = new Dictionary<string, Object>();
            ret.Add("status", removed ? 200 : 500);

            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(ret)));
        }
    }
}
