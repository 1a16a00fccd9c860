using AutoAstro.Entity;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AutoAstro
{
    /// <summary>
    /// Main window: opens the database in the working folder and answers the REST API over HTTP on
    /// localhost, one request at a time, until the window is closed.
    /// </summary>
    public class MainForm : Form
    {
        const String address = "http://localhost:8080/";

        SQLiteConnection conn;
        HttpListener listener = new HttpListener();
        Dictionary<String, REST.REST> rest;

        public MainForm()
        {
            // A new database file gets its tables from the schema beside the exe.
            bool isNew = !File.Exists("AutoAstro.sqlite");
            conn = new SQLiteConnection("Data Source=AutoAstro.sqlite");
            conn.Open();
            if (isNew)
            {
                String schema = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "schema.sql");
                new SQLiteCommand(File.ReadAllText(schema), conn).ExecuteNonQuery();
            }

            rest = new Dictionary<String, REST.REST>
            {
                { "task", new REST.task(conn) },
                { "how", new REST.how(conn) },
                { "catalog", new REST.catalog(conn) },
            };

            listener.Prefixes.Add(address);
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();

            Text = "AutoAstro";
            Controls.Add(new Label { Text = "REST API: " + address + "api/", AutoSize = true });
            Disposed += (sender, e) => { listener.Close(); conn.Close(); };
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;   // the listener was closed with the window
                }
                try
                {
                    answer(context);
                }
                catch (Exception e)
                {
                    // For example a POST without Content-Length, which Mono answers 411 itself and hands on closed.
                    new log(e.Message, "HTTP error");
                }
            }
        }

        // url is the path without its leading '/' split at '/', param the raw URL split at '?'.
        private void answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            String[] url = request.Url.AbsolutePath.TrimStart('/').Split('/');
            byte[] body = new byte[0];
            try
            {
                if (url.Length < 2 || url[0] != "api" || !rest.ContainsKey(url[1]))
                {
                    context.Response.StatusCode = 404;
                }
                else if (request.HttpMethod == "POST")
                {
                    body = rest[url[1]].answerPost(url, new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                }
                else
                {
                    body = rest[url[1]].answerGet(url, request.RawUrl.Split('?'));
                }
            }
            catch (Exception e)
            {
                new log(e.Message, "REST error");
                context.Response.StatusCode = 500;
            }

            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
