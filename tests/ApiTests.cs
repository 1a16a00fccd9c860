/*
 * Drives the REST API over real HTTP on localhost:8080 against a MainForm built in this process,
 * each test in a new temporary working folder, so it starts with no database or log file. The
 * constructor only creates the folder and switches into it. start then builds the form, which
 * opens AutoAstro.sqlite, creates its tables from the schema and begins listening. The http helper
 * sends each request, and sql changes the same database behind the API's back. Dispose closes the
 * form's listener and connection before the folder is deleted.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

// Every test starts the program's MainForm, which answers on localhost:8080, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoAstro.Tests
{
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// Saved so Dispose can switch back out of the folder before deleting it.
        /// </summary>
        readonly String home = Directory.GetCurrentDirectory();
        /// <summary>
        /// The Guid gives each test its own folder, and so its own database and log.
        /// </summary>
        readonly String folder = Path.Combine(Path.GetTempPath(), "autoastro-" + Guid.NewGuid());
        MainForm form;

        // The program as it starts, in a new empty working folder.
        public ApiTests()
        {
            Directory.CreateDirectory(folder);
            // MainForm and log use the relative paths AutoAstro.sqlite and AutoAstro.log, so this
            // must run before start.
            Directory.SetCurrentDirectory(folder);
        }

        /// <summary>
        /// Kept out of the constructor so a test can put files in place first, as the SQLite error
        /// test does with its empty database file.
        /// </summary>
        void start()
        {
            form = new MainForm();
        }

        public void Dispose()
        {
            // form stays null where a test never calls start, such as the one that runs the
            // program as its own process.
            if (form != null) form.Dispose();
            Directory.SetCurrentDirectory(home);
            Directory.Delete(folder, true);
        }

        // GET, or POST where a body is given; checks the status and gives the reply's text.
        static String http(String path, String body = null, HttpStatusCode status = HttpStatusCode.OK)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://localhost:8080" + path);
            // Any non-null body makes a POST, even an empty one, which the remove calls use.
            if (body != null)
            {
                request.Method = "POST";
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.GetRequestStream().Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            {
                Assert.Equal(status, response.StatusCode);
                return new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
        }

        // Runs SQL on the program's database through a connection of the test's own.
        static void sql(String command)
        {
            // A second connection to the file the form keeps open.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=AutoAstro.sqlite"))
            {
                conn.Open();
                new SQLiteCommand(command, conn).ExecuteNonQuery();
            }
        }

        [Fact]
        public void StartAnswersOnANewDatabase()
        {
            // The program itself, where there is no reference image C:\astro\m1\ref.fit.
            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\"") { UseShellExecute = false }))
            {
                try
                {
                    String setups = null;
                    // Polls up to 150 times, 200 ms apart, which is about 30 seconds, and stops at
                    // once if the process has ended.
                    for (int i = 0; setups == null && i < 150; i++)
                    {
                        try { setups = http("/api/how"); }
                        catch (Exception) { Assert.False(program.HasExited, "the program ended"); Thread.Sleep(200); }
                    }
                    Assert.Equal("[]", setups);
                    Assert.Equal("{\"ra\":\"05 35.3\",\"dec\":\"-05 23\"}", http("/api/catalog?object=M42"));
                    http("/", status: HttpStatusCode.NotFound);
                }
                finally
                {
                    // In finally so the process cannot keep port 8080 from the tests that follow.
                    program.Kill();
                    program.WaitForExit();
                }
            }
        }

        [Fact]
        public void ImagingSetups()
        {
            start();
            Assert.Equal("{\"id\":1,\"status\":200}", http("/api/how/create", "{\"name\":\"LRGB\",\"filters\":[\"L\",\"R\",\"G\",\"B\"]}"));
            Assert.Equal("{\"id\":2,\"status\":200}", http("/api/how/create", "{\"name\":\"Ha\",\"filters\":[\"Ha\"]}"));
            Assert.Equal("[{\"id\":1,\"name\":\"LRGB\",\"filters\":[\"L\",\"R\",\"G\",\"B\"]},{\"id\":2,\"name\":\"Ha\",\"filters\":[\"Ha\"]}]", http("/api/how"));
            // An id with no row answers the JSON text null with status 200.
            Assert.Equal("null", http("/api/how/3"));

            Assert.Equal("{\"id\":2,\"status\":200}", http("/api/how/2/update", "{\"id\":2,\"name\":\"Ha 3nm\",\"filters\":[\"Ha\",\"OIII\"]}"));
            Assert.Equal("{\"id\":2,\"name\":\"Ha 3nm\",\"filters\":[\"Ha\",\"OIII\"]}", http("/api/how/2"));
            Assert.Equal("{\"status\":200}", http("/api/how/1/remove", ""));
            Assert.Equal("[{\"id\":2,\"name\":\"Ha 3nm\",\"filters\":[\"Ha\",\"OIII\"]}]", http("/api/how"));

            // Ids go on past 32767.
            sql("UPDATE how SET rowid = 32767");
            // Only setup 2 is left, so the UPDATE moves it to rowid 32767 and the next insert gets
            // 32768.
            Assert.Equal("{\"id\":32768,\"status\":200}", http("/api/how/create", "{\"name\":\"OIII\",\"filters\":[\"OIII\"]}"));
            Assert.Equal("{\"id\":32768,\"name\":\"OIII\",\"filters\":[\"OIII\"]}", http("/api/how/32768"));
            Assert.EndsWith(",{\"id\":32768,\"name\":\"OIII\",\"filters\":[\"OIII\"]}]", http("/api/how"));
        }

        [Fact]
        public void Targets()
        {
            start();
            http("/api/how/create", "{\"name\":\"LRGB\",\"filters\":[\"L\",\"R\",\"G\",\"B\"]}");
            http("/api/how/create", "{\"name\":\"Ha\",\"filters\":[\"Ha\"]}");
            String m42 = "\"priority\":1,\"obj\":\"M 42\",\"ra\":\"05 35.3\",\"dec\":\"-05 23\",\"how\":[{\"id\":1},{\"id\":2}],\"moonDegree\":60,\"moonFrom\":0,\"moonTill\":50,\"whenDegree\":30,\"whenCulmHour\":2,\"whenCulmDirection\":\"before\",\"note\":\"Orionův mlhovina – trapéz\",\"moon\":\"any\",\"hours\":4";
            Assert.Equal("{\"id\":1,\"status\":200}", http("/api/task/create", "{" + m42 + "}"));
            Assert.Equal("{\"id\":2,\"status\":200}", http("/api/task/create", "{\"priority\":5,\"obj\":\"M 1\",\"how\":[{\"id\":2}],\"note\":\"crab\"}"));

            String lrgb = "{\"id\":1,\"name\":\"LRGB\",\"filters\":[\"L\",\"R\",\"G\",\"B\"]}", ha = "{\"id\":2,\"name\":\"Ha\",\"filters\":[\"Ha\"]}";
            String loaded = "{\"id\":1,\"priority\":1,\"obj\":\"M 42\",\"ra\":\"05 35.3\",\"dec\":\"-05 23\",\"how\":[" + lrgb + "," + ha + "],\"moonDegree\":60,\"moonFrom\":0,\"moonTill\":50,\"whenDegree\":30,\"whenCulmHour\":2,\"whenCulmDirection\":\"before\",\"note\":\"Orion\\u016fv mlhovina \\u2013 trap\\u00e9z\",\"moon\":\"any\",\"hours\":4}";
            Assert.Equal(loaded, http("/api/task/1"));
            String list = http("/api/task");
            // The list puts priority 5 before priority 1, and the missing ra and dec come back as
            // empty strings.
            Assert.StartsWith("[{\"id\":2,\"priority\":5,\"obj\":\"M 1\",\"ra\":\"\",\"dec\":\"\",\"how\":[" + ha + "]", list);
            // The list's M42 entry matches the single load, except that its note is null.
            Assert.EndsWith(loaded.Replace("\"Orion\\u016fv mlhovina \\u2013 trap\\u00e9z\"", "null") + "]", list);

            // A setup removed since is null among the target's setups.
            http("/api/how/1/remove", "");
            Assert.Contains("\"how\":[null," + ha + "]", http("/api/task"));

            Assert.Equal("{\"id\":1,\"status\":200}", http("/api/task/1/update", "{\"id\":1," + m42.Replace("\"priority\":1", "\"priority\":9") + "}"));
            Assert.StartsWith("[{\"id\":1,\"priority\":9", http("/api/task"));
            Assert.Equal("{\"status\":200}", http("/api/task/2/remove", ""));
            Assert.Equal("null", http("/api/task/2"));

            // Ids go on past 32767.
            sql("UPDATE task SET rowid = 32767");
            // Only task 1 is left after the removal, so the UPDATE makes it 32767 and the new task
            // gets 32768.
            Assert.Equal("{\"id\":32768,\"status\":200}", http("/api/task/create", "{\"priority\":5,\"obj\":\"M 1\",\"how\":[{\"id\":2}],\"note\":\"crab\"}"));
            Assert.StartsWith("{\"id\":32768,\"priority\":5,\"obj\":\"M 1\"", http("/api/task/32768"));
            Assert.Contains("{\"id\":32768,", http("/api/task"));
        }

        [Fact]
        public void CatalogueLookup()
        {
            start();
            Assert.Equal("{\"ra\":\"05 35.3\",\"dec\":\"-05 23\"}", http("/api/catalog?object=M42"));
            Assert.Equal("{\"ra\":\"05 34.5\",\"dec\":\"+22 01\"}", http("/api/catalog?object=m%201"));
            Assert.Equal("{\"ra\":\"00 07.3\",\"dec\":\"+27 42\"}", http("/api/catalog?object=ngc%201"));
            Assert.Equal("{\"ra\":\"05 41.0\",\"dec\":\"-02 24\"}", http("/api/catalog?object=IC434"));
            Assert.Equal("{}", http("/api/catalog?object=M%20999"));
            // With no query the answer is an empty JSON string, not an empty object.
            Assert.Equal("\"\"", http("/api/catalog"));
        }

        [Fact]
        public void DispatcherAnswersUnknownActionsEmptyAndSurvivesABadId()
        {
            start();
            Assert.Equal("", http("/api/how/publish", "{}"));
            Assert.Equal("", http("/api/how/1/publish", "{}"));
            Assert.Equal("", http("/api/how/1/remove"));
            http("/api/task/abc", status: HttpStatusCode.InternalServerError);
            Assert.Equal("[]", http("/api/task"));
        }

        [Fact]
        public void QueryKeepsTheFirstOfARepeatedKeyAndDropsPairsWithoutOneEquals()
        {
            start();
            // object has no '=' and object=M1=x has two, so both are dropped, and M42 wins over
            // the later M1.
            Assert.Equal("{\"ra\":\"05 35.3\",\"dec\":\"-05 23\"}", http("/api/catalog?object&object=M1=x&object=M42&object=M1"));
        }

        [Fact]
        public void SQLiteErrorInCreateAnswersIdZeroAndIsLogged()
        {
            // An empty database file of the test's own: no tables, so the insert fails.
            File.WriteAllText("AutoAstro.sqlite", "");
            // The file already exists, so MainForm skips the schema and the database has no
            // tables.
            start();
            // The failed insert still answers status 200, with id 0.
            Assert.Equal("{\"id\":0,\"status\":200}", http("/api/how/create", "{\"name\":\"LRGB\",\"filters\":[\"L\"]}"));
            Assert.Contains("SQLite error: ", File.ReadAllText("AutoAstro.log"));
        }
    }
}
