using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace AutoAstro.REST
{
    //   REST class for accesing repository and working with task entities

    class task : REST
    {
        Repo.task repo;

        public task(SQLiteConnection conn) : base()
        {
            repo = new Repo.task(conn);
        }

        // returns list of task entities in JSON format.
        //  GET ./api/task  
        protected override byte[] list(String[] param)
        {
            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(repo.list())));
        }

        //  GET ./api/task/id  
        protected override byte[] load(Int64 id)
        {
            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(repo.load(id))));
        }


        //  POST ./api/task/id/update  - update
        protected override byte[] update(Int64 id, String data)
        {
            // The row updated is chosen by the id in the JSON body, not by the id in the path.
            Entity.task t = JsonConvert.DeserializeObject<Entity.task>(data);

            Dictionary<string, Object> ret = new Dictionary<string, Object>();
            // id is 0 after an SQLite error, while status stays 200.
            ret.Add("id", repo.update(t));
            ret.Add("status", 200);

            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(ret)));
        }

        //  POST ./api/task/create  - create
        protected override byte[] create(String data)
        {
            Entity.task t = JsonConvert.DeserializeObject<Entity.task>(data);

            Dictionary<string, Object> ret = new Dictionary<string, Object>();
            // The new rowid is returned, or 0 if the insert failed.
            ret.Add("id", repo.create(t));
            ret.Add("status", 200);

            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(ret)));
        }

        //  POST ./api/task/id/remove  - remove
        protected override byte[] remove(Int64 id)
        {
            // Status 200 is returned whether or not a row with this id existed, 500 after an SQLite error.
            bool removed = repo.remove(id);

            Dictionary<string, Object> ret = new Dictionary<string, Object>();
            ret.Add("status", removed ? 200 : 500);

            return Encoding.UTF8.GetBytes(GetUnicodeString(JsonConvert.SerializeObject(ret)));
        }
    }
}
