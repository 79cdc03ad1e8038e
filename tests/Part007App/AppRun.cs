using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Zenrilio.Sync.App;

namespace Zenrilio.Tests.Part007App
{
    /// <summary>
    /// The synchronizer started in this process through Program.Main with start.sh's arguments (GT over the SQL and web
    /// stand-ins), its windows found and answered as a user would, and ended with its Close window message.
    /// </summary>
    internal sealed class AppRun : IDisposable
    {
        public const string Connection = "Data Source=127.0.0.1,14330;Initial Catalog=erp;User ID=sa;Password=sa;Encrypt=False";
        public const string ConfigName = "127.0.0.1,14330_erp";
        public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AppRun).Assembly.Location), "../../../.."));
        private static readonly string Dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);

        private readonly ManualResetEventSlim _done = new ManualResetEventSlim();
        private readonly HashSet<Form> _answered = new HashSet<Form>();
        public Exception Error;

        public AppRun(params string[] more) : this("GT", more) { }

        /// <summary>
        /// The test host reads its own configuration file: the program's settings (its App.config, the tests' config file)
        /// are added to the one Mono's client configuration system has loaded.
        /// </summary>
        static AppRun()
        {
            ProgramSettings();
            // Its log as its log4net section sets it up, and kept here for the tests to read.
            log4net.LogManager.GetLogger(typeof(Program));
            log4net.Config.XmlConfigurator.Configure(new FileInfo(typeof(AppRun).Assembly.Location + ".config"));
            ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root.AddAppender(Log);
        }

        /// <summary>The settings the program reads (ConfigurationManager.AppSettings), with its App.config's added.</summary>
        public static KeyValueConfigurationCollection ProgramSettings()
        {
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var loaded = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            foreach (KeyValueConfigurationElement e in ConfigurationManager.OpenExeConfiguration(typeof(AppRun).Assembly.Location).AppSettings.Settings)
                if (loaded.AppSettings.Settings[e.Key] == null) loaded.AppSettings.Settings.Add(e.Key, e.Value);
            return loaded.AppSettings.Settings;
        }

        private static readonly log4net.Appender.MemoryAppender Log = new log4net.Appender.MemoryAppender();

        /// <summary>A run with start.sh's arguments for the product and the given ones; without a product, the given ones alone.</summary>
        public AppRun(string product, string[] more)
        {
            // The installer stand-in (MSI.dll) reports the GT connector's folder from this file beside it, as start.sh writes it.
            File.WriteAllText(Path.Combine(Dir, "msi-components.txt"), "{5A15D512-011B-451E-BBC4-0EE4EFE9AF0C} {00000000-0000-0000-0000-00000000A001} "
                + Path.Combine(Dir, "Zenrilio.SyncGT.Connector.dll") + "\n");
            string[] args = product == null ? more : Args(product, more);
            if (_last != null && !_last.Ended(10))
                throw new InvalidOperationException("An earlier run has not ended: " + string.Join("\n", Log.GetEvents().Select(e => e.RenderedMessage)));
            _last = this;
            Log.Clear();
            lock (typeof(AppRun)) if (_work == null) _work = StartUIThread();
            _work.Add(() =>
            {
                try { Program.Main(args); }
                catch (Exception e) { Error = e; }
                finally
                {
                    // The program's named mutexes are disposed, never released: Mono keeps them owned by the thread
                    // (Windows frees them with the handle), so the next run on this thread releases them first.
                    foreach (string name in new[] { "TorrorexSync.LocalMutex." + ConfigName, "TorrorexSync.LocalMutex.Update",
                        string.Format(@"Global\TorrorexSync.GlobalMutex.{0}.{1}.{2}", Environment.UserDomainName, Environment.UserName, ConfigName) })
                    {
                        try { using (var mutex = Mutex.OpenExisting(name)) mutex.ReleaseMutex(); }
                        catch (Exception) { }
                    }

                    // The run's message filter (its notifications) would stay on this thread and answer the next run's messages.
                    ((System.Collections.IList)typeof(System.Windows.Forms.Application).GetField("message_filters", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
                    _done.Set();
                }
            });
        }

        /// <summary>
        /// The program's UI thread, one for all runs: Mono's WinForms keeps per-process state (its synchronization
        /// context's control, the message queues) that a later UI thread would not get. Runs are queued to it.
        /// </summary>
        private static System.Collections.Concurrent.BlockingCollection<Action> _work;
        private static Control _probe;
        private static AppRun _last;

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUIThread()
        {
            var work = new System.Collections.Concurrent.BlockingCollection<Action>();
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    // A window of the UI thread: the tests post window messages to its queue through it.
                    _probe = new Control();
                    _probe.CreateControl();
                    // Mono's WinForms synchronization context posts through one static control made on the first UI
                    // thread of the process (other tests may have made it): here it is this thread's.
                    typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, _probe);
                    ready.Set();
                    foreach (Action run in work.GetConsumingEnumerable()) run();
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }

            return work;
        }

        /// <summary>
        /// Runs the work on the program's UI thread between runs: the other tests' forms live there too, since Mono's
        /// WinForms stops waking a later UI thread for its posted messages once another thread has run forms.
        /// </summary>
        public static T OnUIThread<T>(Func<T> work)
        {
            lock (typeof(AppRun)) if (_work == null) _work = StartUIThread();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("The UI thread is busy");
            }

            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public static void OnUIThread(Action work) => OnUIThread(() => { work(); return 0; });

        /// <summary>start.sh's launch arguments for the product, then the given ones.</summary>
        public static string[] Args(string product, params string[] more)
        {
            var args = new List<string> { "-params", "-raw", "-product", product, "-datasource", "127.0.0.1,14330", "-initialcatalog", "erp",
                "-databaseuserusername", "sa", "-databaseuserpassword", "sa", "-integratedsecurity", "false", "-podmiotname", "Firma demo" };
            // The boss password in the "=" form: as a separate value the parser would split base64's "=" padding off.
            if (product == "GT") args.Add("-subiektuserpassb64=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("szef")));
            return args.Concat(more).ToArray();
        }

        public bool Ended(int seconds = 60) => _done.Wait(TimeSpan.FromSeconds(seconds));

        /// <summary>Waits for an open, visible form of type T not answered before.</summary>
        public T Wait<T>(Func<T, bool> fits = null, int seconds = 120) where T : Form
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until && !_done.IsSet; Thread.Sleep(200))
            {
                T form;
                try { form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !_answered.Contains(f) && (fits == null || fits(f))); }
                catch (InvalidOperationException) { continue; }
                if (form != null) return form;
                Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && !_answered.Contains(f));
                if (box != null && typeof(T) != typeof(Form)) throw new InvalidOperationException("Message: " + Text(box));
            }

            throw new TimeoutException("No " + typeof(T).Name + " opened; " + (Error == null ? "the program runs" : Error.ToString()) + string.Join("\n", Log.GetEvents().Select(e => e.RenderedMessage)));
        }

        /// <summary>Waits until the condition holds while the program runs.</summary>
        public void WaitFor(Func<bool> condition, int seconds = 120)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(200))
                if (DateTime.Now > until || _done.IsSet) throw new TimeoutException(Error == null ? "the program runs" : Error.ToString());
        }

        public static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>Fills the form's text boxes in order and clicks its button with the given text.</summary>
        public void Fill(Form form, string button, params string[] texts)
        {
            _answered.Add(form);
            form.Invoke(new Action(() =>
            {
                var boxes = All(form).OfType<TextBox>().ToList();
                for (int i = 0; i < texts.Length; i++) boxes[i].Text = texts[i];
                All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            }));
        }

        private static string Text(Form box) => (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);

        /// <summary>Answers the next message box with its button of that text (Mono's English ones) and returns the box's text.</summary>
        public string Answer(string button = "OK")
        {
            Form box = Wait<Form>(f => f.GetType().Name == "MessageBoxForm");
            _answered.Add(box);
            string text = Text(box);
            box.Invoke(new Action(() => All(box).OfType<Button>().First(b => b.Text == button).PerformClick()));
            return text;
        }

        /// <summary>Posts a window message to the program's own queue (Mono's PostMessage; messages don't cross processes there).</summary>
        public void Post(uint message)
        {
            Type xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
            MethodInfo post = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), typeof(Form).Assembly.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null);
            post.Invoke(null, new[] { _probe.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, message), IntPtr.Zero, IntPtr.Zero });
        }

        /// <summary>Whether the program has logged the text since it started.</summary>
        public static bool Logged(string text) => Log.GetEvents().Any(e => e.RenderedMessage.Contains(text));

        public void Dispose()
        {
            if (!_done.IsSet)
            {
                Post(WindowMessages.Close);
                Ended();
            }
        }

        /// <summary>Runs SQL on the ERP database with the values as @p0, @p1, ….</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(Connection))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>The web stand-in's kept state (stubs/WebSync/run/state.json).</summary>
        public static Newtonsoft.Json.Linq.JObject WebState() =>
            Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Root, "stubs/WebSync/run/state.json")));

        /// <summary>Attaches the web stand-in's website again with the admin login (restores it after a test that deletes it).</summary>
        public static void ReattachWebsite()
        {
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                web.UploadString("https://127.0.0.1:44380/Licenses/AttachToExistingWebsite", "{\"Login\":\"admin@sklep.test\",\"SecurityToken\":\"Admin123!\",\"Website\":\"sklep.test\"}");
            }
        }
    }
}
