/*
 * Stores how entities in the SQLite table how, using rowid as the id and keeping the filters in
 * one text column. That column is written by getStringFromFilters and read back by
 * getFiltersFromString. The write methods catch SQLiteException, log it and return 0 or false,
 * while list and load let errors propagate. list and load share _load to turn a row into an
 * entity.
 */
using AutoAstro.Entity;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace AutoAstro.Repo
{
    //   Data class for accesing sqlite and working with how entities

    class how
    {
        /// <summary>
        /// The connection comes from the caller and is never opened or closed here.
        /// </summary>
        private SQLiteConnection conn;

        public how(SQLiteConnection conn)
        {
            this.conn = conn;
        }

        public Int64 create(Entity.how how)
        {
            // The id returned is the connection's last inserted rowid, so it is this row only if
            // no other insert runs on the same connection in between; 0 means the insert failed.
            try
            {
                //create object
                SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO how (name, filters) VALUES (@name, @filters)";
                cmd.Parameters.Add(new SQLiteParameter("@name", how.name));
                cmd.Parameters.Add(new SQLiteParameter("@filters", how.getStringFromFilters()));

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

        // Returns false after logging an SQLite error.
        public bool remove(long id)
        {
            // Returns true once the delete runs, whether or not a row had this id.
            try
            {
                SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM how WHERE rowid = @id";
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
        /// Returns the entity's own id whether or not a row with that id existed, since the
        /// affected-row count is not checked; 0 after an SQLite error.
        /// </summary>
        public Int64 update(Entity.how how)
        {
            try
            {
                SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE how set name = @name, filters = @filters where rowid = @id";
                cmd.Parameters.Add(new SQLiteParameter("@name", how.name));
                cmd.Parameters.Add(new SQLiteParameter("@filters", how.getStringFromFilters()));
                cmd.Parameters.Add(new SQLiteParameter("@id", how.id));
                //update the object in repository
                cmd.ExecuteNonQuery();

                return how.id;
            }
            catch (SQLiteException e)
            {
                new log(e.Message, "SQLite error");

                return 0;
            }
        }

        public List<Entity.how> list()
        {
            List<Entity.how> list = new List<Entity.how>();

            // There is no ORDER BY, so rows come in whatever order SQLite scans them.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT rowid, * FROM how;", this.conn))
            using (SQLiteDataReader record = cmd.ExecuteReader())
            {
                while (record.Read())
                {
                    list.Add(_load(record));
                }
            }

            return list;
        }

        public Entity.how load(long id)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT rowid, * FROM how WHERE rowid = @id;", this.conn))
            {
                cmd.Parameters.Add(new SQLiteParameter("@id", id));
                using (SQLiteDataReader record = cmd.ExecuteReader())
                {
                    // An id with no row yields null.
                    if (!record.Read())
                    {
                        return null;
                    }


                    return _load(record);
                }
            }
        }

        /// <summary>
        /// Columns are read by name, so the reader must come from a query that selects rowid
        /// explicitly, as both queries here do.
        /// </summary>
        private Entity.how _load(SQLiteDataReader reader)
        {
            Entity.how ret = new Entity.how();
            ret.id = Convert.ToInt64(reader["rowid"]);
            ret.name = reader["name"].ToString();
            ret.getFiltersFromString(reader["filters"].ToString());
            

            return ret;
        }
    }
}
