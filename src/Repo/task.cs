/*
 * Stores task entities in the SQLite table task, one row per task with rowid as id. Several entity
 * fields map to differently named columns, and the linked how entities are kept as an id string
 * from getHowIds. _load rebuilds a task from a row and resolves each stored how id through a
 * Repo.how on the same connection, so reading a task runs one extra query per linked how. Writes
 * catch and log SQLiteException; reads let it propagate.
 */
using AutoAstro.Entity;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace AutoAstro.Repo
{
    //   Data class for accesing sqlite and working with task entities

    class task
    {
        /// <summary>
        /// Also shared with the Repo.how instances that _load creates.
        /// </summary>
        private SQLiteConnection conn;

        public task(SQLiteConnection conn)
        {
            this.conn = conn;
        }

        /// <summary>
        /// Returns the new rowid taken from the connection, or 0 after an SQLite error.
        /// </summary>
        public Int64 create(Entity.task task)
        {
            try
            {
                //create object
                SQLiteCommand cmd = conn.CreateCommand();
                // Column and field names differ: obj goes to object, moonFrom and moonTill go to
                // moon_phase_min and moon_phase_max, whenDegree goes to when_above, and
                // whenCulmHour and whenCulmDirection go to when_culm and when_culm_type.
                cmd.CommandText = "INSERT INTO task (priority, object, ra, dec, how, moon_degree, moon_phase_min, moon_phase_max, when_above, when_culm, when_culm_type, hours, note, moon) VALUES (@priority, @object, @ra, @dec, @how, @moon_degree, @moon_phase_min, @moon_phase_max, @when_above, @when_culm, @when_culm_type, @hours, @note, @moon)";
                cmd.Parameters.Add(new SQLiteParameter("@priority", task.priority));
                cmd.Parameters.Add(new SQLiteParameter("@object", task.obj));
                cmd.Parameters.Add(new SQLiteParameter("@ra", task.ra));
                cmd.Parameters.Add(new SQLiteParameter("@dec", task.dec));
                // The how column holds the string from getHowIds, and _load splits it on commas,
                // so the two must agree on that format.
                cmd.Parameters.Add(new SQLiteParameter("@how", task.getHowIds()));
                cmd.Parameters.Add(new SQLiteParameter("@moon_degree", task.moonDegree));
                cmd.Parameters.Add(new SQLiteParameter("@moon_phase_min", task.moonFrom));
                cmd.Parameters.Add(new SQLiteParameter("@moon_phase_max", task.moonTill));
                cmd.Parameters.Add(new SQLiteParameter("@when_above", task.whenDegree));
                cmd.Parameters.Add(new SQLiteParameter("@when_culm", task.whenCulmHour));
                cmd.Parameters.Add(new SQLiteParameter("@when_culm_type", task.whenCulmDirection));
                cmd.Parameters.Add(new SQLiteParameter("@hours", task.hours));
                cmd.Parameters.Add(new SQLiteParameter("@note", task.note));
                cmd.Parameters.Add(new SQLiteParameter("@moon", task.moon));

                //insert the object into repository
                cmd.ExecuteNonQuery();

                //new int number based on id of last insert op.
                return conn.LastInsertRowId;
            }
            catch (SQLiteException e)
            {
                new log(e.Message, "SQLite error");

                return 0;
            }
        }
        /// <summary>
        /// Deletes by the entity's id and reports nothing; an SQLite error is only logged.
        /// </summary>
        public void remove(Entity.task task)
        {
            try
            {
                SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM task WHERE rowid = @id";
                cmd.Parameters.Add(new SQLiteParameter("@id", task.id));
                //delete the object from repository
                cmd.ExecuteNonQuery();
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException e)
            {
                new log(e.Message, "SQLite error");
            }
        }

        // Returns false after logging an SQLite error.
        public bool remove(long id)
        {
            // Returns true once the delete runs, even when no row had this id.
            try
            {
                SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM task WHERE rowid = @id";
                cmd.Parameters.Add(new SQLiteParameter("@id", id));
                //delete the object from repository
                cmd.ExecuteNonQuery();
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (SQLiteException e)
            {
                new log(e.Message, "SQLite error");

                return false;
            }
        }

        /// <summary>
        /// Every column is overwritten from the entity, note included, and the row is chosen by
        /// task.id. It returns that id even if no row matched, or 0 after an SQLite error.
        /// </summary>
        public Int64 update(Entity.task task)
        {
            try
            {
                SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE task set priority = @priority, object = @object, ra = @ra, dec = @dec, how = @how, moon_degree = @moon_degree, moon_phase_min = @moon_phase_min, moon_phase_max = @moon_phase_max, when_above = @when_above, when_culm = @when_culm, when_culm_type = @when_culm_type, hours = @hours, note = @note, moon = @moon where rowid = @id";
                cmd.Parameters.Add(new SQLiteParameter("@priority", task.priority));
                cmd.Parameters.Add(new SQLiteParameter("@object", task.obj));
                cmd.Parameters.Add(new SQLiteParameter("@ra", task.ra));
                cmd.Parameters.Add(new SQLiteParameter("@dec", task.dec));
                cmd.Parameters.Add(new SQLiteParameter("@how", task.getHowIds()));
                cmd.Parameters.Add(new SQLiteParameter("@moon_degree", task.moonDegree));
                cmd.Parameters.Add(new SQLiteParameter("@moon_phase_min", task.moonFrom));
                cmd.Parameters.Add(new SQLiteParameter("@moon_phase_max", task.moonTill));
                cmd.Parameters.Add(new SQLiteParameter("@when_above", task.whenDegree));
                cmd.Parameters.Add(new SQLiteParameter("@when_culm", task.whenCulmHour));
                cmd.Parameters.Add(new SQLiteParameter("@when_culm_type", task.whenCulmDirection));
                cmd.Parameters.Add(new SQLiteParameter("@hours", task.hours));
                cmd.Parameters.Add(new SQLiteParameter("@note", task.note));
                cmd.Parameters.Add(new SQLiteParameter("@moon", task.moon));
                cmd.Parameters.Add(new SQLiteParameter("@id", task.id));
                //update the object in repository
                cmd.ExecuteNonQuery();

                return task.id;
            }
            catch (SQLiteException e)
            {
                new log(e.Message, "SQLite error");

                return 0;
            }
        }

        public List<Entity.task> list()
        {
            List<Entity.task> list = new List<Entity.task>();
            // Rows come highest priority first and load in list mode, so note is not read.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT rowid, * FROM task ORDER BY priority DESC;", this.conn))
            using (SQLiteDataReader record = cmd.ExecuteReader())
            {
                while (record.Read())
                {
                    list.Add(_load(record, "list"));
                }
            }

            return list;
        }

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public Entity.task load(long id)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT rowid, * FROM task WHERE rowid = @id;", this.conn))
            {
                cmd.Parameters.Add(new SQLiteParameter("@id", id));
                using (SQLiteDataReader record = cmd.ExecuteReader())
                {
                    if (!record.Read())
                    {
                        return null;
                    }


                    return _load(record, "load");
                }
            }
        }

        /// <summary>
        /// mode only decides whether note is read: "list" skips it and any other value reads it.
        /// </summary>
        private Entity.task _load(SQLiteDataReader record, String mode = "load")
        {

            char[] delimiterChars = { ',' };
            // A fresh Repo.how on the same connection resolves the linked how ids, and its load
            // opens a second reader while this one is still open.
            how h = new how(this.conn);

            Entity.task ret = new Entity.task();
            // Every numeric column but rowid goes through Convert.ToInt16, which throws on values
            // outside -32768..32767 or on NULL.
            ret.id = Convert.ToInt64(record["rowid"]);
            ret.priority = Convert.ToInt16(record["priority"]);
            ret.obj = record["object"].ToString();
            ret.ra = record["ra"].ToString();
            ret.dec = record["dec"].ToString();
            ret.moon = record["moon"].ToString();

            ret.moonDegree = Convert.ToInt16(record["moon_degree"]);
            ret.moonFrom = Convert.ToInt16(record["moon_phase_min"]);
            ret.moonTill = Convert.ToInt16(record["moon_phase_max"]);
            ret.whenDegree = Convert.ToInt16(record["when_above"]);
            ret.whenCulmHour = Convert.ToInt16(record["when_culm"]);
            ret.whenCulmDirection = record["when_culm_type"].ToString();
            ret.hours = Convert.ToInt16(record["hours"]);

            if (mode != "list")
            {
                ret.note = record["note"].ToString();
            }

            // The how column is split on commas and empty pieces are skipped, so "3,,7" loads how
            // 3 and 7 and an empty column gives no entries.
            String[] ids = record["how"].ToString().Split(delimiterChars);
            foreach (string id in ids)
            {
                if (id == "")
                {
                    continue;
                }
                // Convert.ToInt32 throws on a piece that is not a number. An id with no how row
                // adds null to the list, because load returns null for it.
                ret.how.Add(h.load(Convert.ToInt32(id)));
            }


            return ret;
        }
    }
}
