using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ComponentAce.Compression.Libs.ZLib;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SyriLio.Tests
{
    /// <summary>
    /// Each test gets a folder of its own for its scripts; the settings go to a temporary folder, not the user's
    /// </summary>
    public abstract class ScriptTest : IDisposable
    {
        /// <summary>
        /// Static, so every test in the run shares one settings folder; only the script folder is
        /// new for each test.
        /// </summary>
        protected static readonly string SettingsHome = Path.Combine(Path.GetTempPath(), "syrilio-settings-" + Guid.NewGuid().ToString("N"));
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "syrilio-" + Guid.NewGuid().ToString("N"));

        protected ScriptTest()
        {
            // These must be set before the settings line below, so that the settings land in
            // SettingsHome and not in the user's folders.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SettingsHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SettingsHome);
            // Clears the script list that an earlier test in the same process may have left in the
            // shared settings.
            Properties.Settings.Default.ScriptFiles = null;
            // Input writes here, so the folder must exist before any test adds a file.
            Directory.CreateDirectory(Path.Combine(Dir, "in"));
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        /// <summary>A script in the test's folder, its lines ended as WinBuilder ends them</summary>
        protected string Script(string text)
        {
            string path = Path.Combine(Dir, "test.script");
            // WinBuilder files end lines with CRLF; Text turns them back so tests can compare with
            // plain "\n".
            System.IO.File.WriteAllText(path, text.Replace("\n", "\r\n"));
            return path;
        }

        protected string Text(string path)
        {
            return System.IO.File.ReadAllText(path).Replace("\r\n", "\n");
        }

        /// <summary>A file to add, outside the folders that extraction writes to</summary>
        protected string Input(string name, byte[] data)
        {
            string path = Path.Combine(Dir, "in", name);
            System.IO.File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>An [EncodedFile-...] section as WinBuilder writes it, compressed or not</summary>
        protected static string Encoded(string folder, string name, byte[] data, bool compress)
        {
            if (compress)
            {
                var ms = new MemoryStream();
                using (var z = new ZOutputStream(ms, 9))
                {
                    z.Write(data, 0, data.Length);
                }
                // Read only after the using block, once disposing has ended the zlib stream;
                // ToArray still works on a closed MemoryStream.
                data = ms.ToArray();
            }
            return "[EncodedFile-" + folder + "-" + name + "]\nlines=0\n0=" + Convert.ToBase64String(data) + "\n";
        }

        protected static TreeNode Open(string path, out frmSyriLio frm)
        {
            frm = new frmSyriLio();
            return frm.AddScriptFile(path);
        }

        /// <summary>Runs a menu item's handler on a node, as a right click and a click on the item do</summary>
        protected static void Menu(frmSyriLio frm, string handler, TreeNode node)
        {
            // Sets by reflection the private field that a right click would set.
            typeof(frmSyriLio).GetField("CurrentNode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(frm, node);
            Call(frm, handler, null, EventArgs.Empty);
        }

        /// <summary>Calls a method that the form keeps to itself, throwing what it throws</summary>
        protected static object Call(object target, string method, params object[] args)
        {
            // Matches by name and argument count only, so Single throws if two overloads share
            // that count or none matches.
            MethodInfo m = target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Single(x => x.Name == method && x.GetParameters().Length == args.Length);
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Unwraps reflection's wrapper so that Assert.Throws sees the handler's own
                // exception type.
                throw e.InnerException;
            }
        }

        protected static byte[] Bytes(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
    }
}
