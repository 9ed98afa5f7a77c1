using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

// Both Mainforms read Servers.xml from the working directory, which is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelvolio.Tests
{
    /// <summary>
    /// A folder of its own made the working directory, holding Servers.xml with one server "Test"
    /// whose catalog file is catalog.xml, and a main window of either program shown over it.
    /// </summary>
    internal sealed class Harness : IDisposable
    {
        public readonly string Folder;
        public readonly Form Form;

        public Harness(Func<Form> createForm, string catalog)
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "pelvolio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
            File.WriteAllText(Path.Combine(this.Folder, "Servers.xml"),
                "<Servers><Server Name=\"Test\"><ConnectionString>Data Source=catalog.xml;Integrated Security=True</ConnectionString></Server>"
                + "<Server Name=\"Missing\"><ConnectionString>Data Source=missing.xml</ConnectionString></Server></Servers>");
            if (catalog != null)
            {
                File.WriteAllText(Path.Combine(this.Folder, "catalog.xml"), catalog);
            }

            Directory.SetCurrentDirectory(this.Folder);
            this.Form = createForm();
            this.Form.Show();
        }

        /// <summary>
        /// The catalog file as it stands on disk.
        /// </summary>
        public XElement Catalog
        {
            get { return XElement.Load(Path.Combine(this.Folder, "catalog.xml")); }
        }

        public T Get<T>(string field)
        {
            return (T)this.Form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.Form);
        }

        public object Call(string method, params object[] args)
        {
            return this.Form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(this.Form, args);
        }

        public TreeView Tree
        {
            get { return this.Get<TreeView>("DbTree"); }
        }

        public DataGridView Grid
        {
            get { return this.Get<DataGridView>("DbProperties"); }
        }

        public TextBox Description
        {
            get { return this.Get<TextBox>("FieldDescription"); }
        }

        public List<string> Click(string menuItem, params Func<Form, string>[] answers)
        {
            return Dialogs.Answer(() => this.Get<ToolStripItem>(menuItem).PerformClick(), answers);
        }

        /// <summary>
        /// Opens the grid's context menu and clicks one of its items: as a mouse click does, the
        /// menu raises ItemClicked and the item Click.
        /// </summary>
        public List<string> ContextClick(string menuItem, params Func<Form, string>[] answers)
        {
            ContextMenuStrip menu = this.Get<ContextMenuStrip>("ExPropContext");
            menu.Show(this.Grid, new System.Drawing.Point(20, 40));
            ToolStripItem item = this.Get<ToolStripItem>(menuItem);
            Assert.True(item.Enabled, menuItem + " is disabled");
            MethodInfo itemClicked = typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance);
            return Dialogs.Answer(() =>
            {
                itemClicked.Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(item) });
                item.PerformClick();
                menu.Close();
            }, answers);
        }

        /// <summary>
        /// Picks the server of the given name and runs Server &gt; Connect.
        /// </summary>
        public List<string> Connect(string server = "Test")
        {
            ToolStripComboBox servers = this.Get<ToolStripComboBox>("ServersList");
            servers.SelectedIndex = servers.Items.IndexOf(server);
            return Dialogs.Answer(() => this.Get<ToolStripItem>("connectToolStripMenuItem").PerformClick());
        }

        /// <summary>
        /// The tree node at a path of node texts below the root, as "dbo.Order", "OrderId".
        /// </summary>
        public TreeNode Node(params string[] path)
        {
            TreeNode node = this.Tree.Nodes[0];
            foreach (string text in path)
            {
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
            }

            return node;
        }

        /// <summary>
        /// Clicks a node with the mouse; for a column, expands its table first.
        /// </summary>
        public void Select(params string[] path)
        {
            if (path.Length == 2)
            {
                this.Node(path[0]).Expand();
            }

            TreeNode node = this.Node(path);
            Dialogs.Answer(() => this.Call("DbView_NodeMouseClick", this.Tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0)));
        }

        /// <summary>
        /// The grid's rows as name=value.
        /// </summary>
        public List<string> Rows
        {
            get { return this.Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToList(); }
        }

        /// <summary>
        /// Selects the grid row of a property as a click on its row header does.
        /// </summary>
        public void SelectRow(string name)
        {
            this.Grid.ClearSelection();
            this.Grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == name).Selected = true;
        }

        /// <summary>
        /// Edits a grid cell as F2, typing and then Enter or Tab do: the grid begins the edit, and
        /// its own key processing ends it and moves on.
        /// </summary>
        public List<string> EditCell(string name, int column, string text, Keys key)
        {
            int row = this.Grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == name).Index;
            return Dialogs.Answer(() =>
            {
                this.BeginEdit(row, column);
                this.Grid.EditingControl.Text = text;
                typeof(DataGridView).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.Grid, new object[] { key });
            });
        }

        /// <summary>
        /// Puts a grid cell in edit mode, as F2 does.
        /// </summary>
        public void BeginEdit(int row, int column)
        {
            this.Grid.CurrentCell = this.Grid.Rows[row].Cells[column];
            Assert.True(this.Grid.BeginEdit(true));
        }

        /// <summary>
        /// Presses a key in the grid: its KeyDown handlers run, then the grid's own processing.
        /// </summary>
        public List<string> Press(Keys key)
        {
            return Dialogs.Answer(() => typeof(DataGridView).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.Grid, new object[] { new KeyEventArgs(key) }));
        }

        public static XElement Table(XElement catalog, string name)
        {
            return catalog.Descendants("Table").Single(t => (string)t.Attribute("Name") == name);
        }

        public static XElement Column(XElement catalog, string table, string name)
        {
            return Table(catalog, table).Elements("Column").Single(c => (string)c.Attribute("Name") == name);
        }

        /// <summary>
        /// The extended properties of a catalog element as name=value.
        /// </summary>
        public static List<string> Properties(XElement element)
        {
            return element.Elements("ExtendedProperty").Select(p => p.Attribute("Name").Value + "=" + p.Attribute("Value").Value).ToList();
        }

        public void Dispose()
        {
            this.Form.Dispose();
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                open.Dispose();
            }

            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(this.Folder, true);
        }
    }

    /// <summary>
    /// The settings each program reads: the MetadataManager's user settings in memory, the older
    /// program's appSettings in the test process's config file.
    /// </summary>
    internal static class Settings
    {
        public static ApplicationSettingsBase Manager
        {
            get { return (ApplicationSettingsBase)typeof(Pelvolio.SqlServer.MetadataManager.Mainform).Assembly.GetType("Pelvolio.SqlServer.MetadataManager.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        /// <summary>
        /// Sets every MetadataManager setting to its default, then the given name, value pairs.
        /// </summary>
        public static void SetManager(params object[] pairs)
        {
            foreach (SettingsProperty property in Manager.Properties)
            {
                Manager[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
            }

            for (int i = 0; i < pairs.Length; i += 2)
            {
                Manager[(string)pairs[i]] = pairs[i + 1];
            }
        }

        /// <summary>
        /// Sets the older program's flags to false, then the given name, value pairs, in the
        /// configuration that the process read from its config file. Mono builds AppSettings anew
        /// from that cached configuration on every read, and RefreshSection does not reload it.
        /// </summary>
        public static void SetExtended(params object[] pairs)
        {
            ConfigurationManager.AppSettings.Get(0);
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Configuration config = (Configuration)system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            foreach (string key in new[] { "SaveOnLostFocus", "GlobalPropertiesOverride", "IncludeSystemDatabases" })
            {
                int i = Array.IndexOf(pairs, key);
                config.AppSettings.Settings[key].Value = i < 0 ? "false" : pairs[i + 1].ToString().ToLower();
            }
        }
    }

    /// <summary>
    /// Answers the modal dialogs and message boxes that an action opens, from a timer that keeps
    /// ticking inside their modal loops.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Runs the action; each dialog it opens is handed to the next answer, which fills it and
        /// returns the DialogResult to close it with ("OK", "Cancel"), and a message box with no
        /// answer left is closed with OK. Returns "caption: text" of every message box and the
        /// type name of every other dialog, in the order they opened.
        /// </summary>
        public static List<string> Answer(Action action, params Func<Form, string>[] answers)
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            Queue<Func<Form, string>> queue = new Queue<Func<Form, string>>(answers);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal || !form.Visible || handled.Contains(form))
                    {
                        continue;
                    }

                    handled.Add(form);
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    seen.Add(text != null ? form.Text + ": " + text.GetValue(form) : form.GetType().Name);
                    string result = queue.Count > 0 ? queue.Dequeue()(form) : "OK";
                    form.DialogResult = (DialogResult)Enum.Parse(typeof(DialogResult), result);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }

            return seen;
        }

        /// <summary>
        /// Answers the name and default value dialog of either program.
        /// </summary>
        public static Func<Form, string> NameAndValue(string name, string value, string result = "OK")
        {
            return f => { Fill(f, "fName", name); Fill(f, "fDefaultValue", value); return result; };
        }

        /// <summary>
        /// Sets a private text box or check box of a dialog.
        /// </summary>
        public static void Fill(Form form, string field, object value)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object control = (form.GetType().GetField(field, flags) ?? form.GetType().BaseType.GetField(field, flags)).GetValue(form);
            if (control is CheckBox)
            {
                ((CheckBox)control).Checked = (bool)value;
            }
            else
            {
                ((TextBox)control).Text = (string)value;
            }
        }
    }
}
