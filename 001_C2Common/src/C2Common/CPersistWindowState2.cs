/*
 * Saves a form's settings and its position, size and window state to a file in the temp folder
 * when the form closes, and restores them when the form loads again. The constructor hooks the
 * form's Load and FormClosing events. On load, the file is read and then OnRead is raised so
 * handlers can call the Read methods. On closing, the dictionary is cleared, OnWrite is raised so
 * handlers can call Write, and then the file is written. The file holds the settings dictionary
 * followed, when StoreWindowPositionAndSize is true, by a CPersistWindowStateInfo, and reading
 * must keep that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Drawing;

namespace C2Common
{
    public class CPersistWindowState2 : IDisposable
    {
        private const string IDS_CUSTOM_SETTINGS_FOLDER_NAME = "CalneLia Applications Temporary Settings";

        public event EventHandler OnRead;
        public event EventHandler OnWrite;

        /// <summary>
        /// Name-value pairs shared by the Read and Write methods, serialized as the first object in
        /// the file and replaced wholesale by Load.
        /// </summary>
        private Dictionary<string, object> m_settings = new Dictionary<string, object>();
        private Form m_window;
        /// <summary>
        /// Used as the file name inside the settings folder, so forms that share an id share one
        /// file.
        /// </summary>
        private string m_id;

        public CPersistWindowState2(Form form, string id)
        {
            StoreWindowPositionAndSize = true;
            m_window = form;
            m_id = id;
            // Because the events are hooked here, the object must be created before the form's
            // Load event fires, or the saved state is never read.
            Advise();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Unadvise();
        }

        #endregion

        protected virtual void Advise()
        {
            try
            {
                // With a null form nothing is hooked, so no file is ever read or written.
                if (m_window == null)
                {
                    return;
                }
                m_window.Load += new EventHandler(m_window_Load);
                m_window.FormClosing += new FormClosingEventHandler(m_window_FormClosing);
            }
            catch { }
        }

        protected virtual void Unadvise()
        {
            try
            {
                if (m_window == null)
                {
                    return;
                }
                // The new delegates target the same methods as the ones added in Advise, so they
                // match and are removed.
                m_window.Load -= new EventHandler(m_window_Load);
                m_window.FormClosing -= new FormClosingEventHandler(m_window_FormClosing);
            }
            catch { }
        }

        private void m_window_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Clearing first lets OnWrite handlers add every value again without Write
                // throwing on names kept from the loaded file.
                m_settings.Clear();
                if (OnWrite != null)
                {
                    // Handlers get a null sender and null args, so they must reach this object
                    // through their own reference.
                    OnWrite(null, null);
                }
                // Any exception, including a failed file write, is swallowed so closing the form
                // is never blocked.
                Store();
            }
            catch { }
        }

        private void m_window_Load(object sender, EventArgs e)
        {
            try
            {
                // Loading runs before OnRead so handlers see the values from the file; with no
                // file they see an empty dictionary and get their defaults.
                Load();
                if (OnRead != null)
                {
                    OnRead(null, null);
                }
            }
            catch { }
        }

        private string GetSettingsFilePath()
        {
            // The file path is the temp path, then FolderName, then the id; the folder is created
            // on first use.
            string path = Path.GetTempPath();
            string settingsFolder = System.IO.Path.Combine(path, FolderName);
            if (!Directory.Exists(settingsFolder))
            {
                Directory.CreateDirectory(settingsFolder);
            }
            return Path.Combine(settingsFolder, m_id);
        }

        protected virtual void Load()
        {
            string settingsFilePath = GetSettingsFilePath();
            if (!File.Exists(settingsFilePath))
            {
                return;
            }

            //deserialize
            try
            {
                using (FileStream fs = new FileStream(settingsFilePath, FileMode.Open, FileAccess.Read))
                {
                    // An empty file is left in place and the settings stay empty.
                    if (fs.Length <= 0)
                    {
                        return;
                    }

                    //settings
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Simple assembly naming lets a file written by another build of the same
                    // assembly still be read after a version change.
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    m_settings = (formatter.Deserialize(fs) as Dictionary<string, object>);

                    //position and size
                    if (StoreWindowPositionAndSize)
                    {
                        // Read second because Store writes it second.
                        CPersistWindowStateInfo info = (formatter.Deserialize(fs) as CPersistWindowStateInfo);
                        ApplyWindowStateInfo(info);
                    }
                }
            }
            catch
            {
                // On any failure the settings reset to empty and the file is deleted, so the next
                // run starts from defaults.
                m_settings = new Dictionary<string, object>();
                try
                {
                    File.Delete(settingsFilePath);
                }
                catch { }
            }
        }

        protected virtual void Store()
        {
            string settingsFilePath = GetSettingsFilePath();
            // FileMode.Create truncates an existing file, so each close replaces the whole
            // previous content.
            using (FileStream fs = new FileStream(settingsFilePath, FileMode.Create, FileAccess.ReadWrite))
            {
                BinaryFormatter formatter = new BinaryFormatter();

                //settings
                formatter.Serialize(fs, m_settings);

                //position and size
                if (StoreWindowPositionAndSize)
                {
                    formatter.Serialize(fs, RetrieveWindowStateInfo());
                }
            }
        }

        protected virtual string FolderName
        {
            get { return IDS_CUSTOM_SETTINGS_FOLDER_NAME; }
        }

        /// <summary>
        /// Read by both Load and Store and set to true in the constructor; it must be changed
        /// before the form's Load event to affect reading.
        /// </summary>
        public virtual bool StoreWindowPositionAndSize
        {
            get;
            set;
        }

        public void Write(string name, object value)
        {
            // Add throws ArgumentException when the name is already present since the last clear,
            // so each name can be written once per closing.
            m_settings.Add(name, value);
        }

        public object ReadObject(string name, object defaultValue)
        {
            object readResult = null;
            if (m_settings.TryGetValue(name, out readResult))
            {
                return readResult;
            }
            return defaultValue;
        }

        public int ReadInt(string name, int defaultValue)
        {
            object readResult = null;
            if (m_settings.TryGetValue(name, out readResult))
            {
                // The stored value is unboxed directly, so a value saved under this name as
                // another type, such as a long, throws InvalidCastException instead of returning
                // the default.
                return (int)readResult;
            }
            return defaultValue;
        }

        public string ReadString(string name, string defaultValue)
        {
            object readResult = null;
            if (m_settings.TryGetValue(name, out readResult))
            {
                return (string)readResult;
            }
            return defaultValue;
        }

        public bool ReadBool(string name, bool defaultValue)
        {
            object readResult = null;
            if (m_settings.TryGetValue(name, out readResult))
            {
                return (bool)readResult;
            }
            return defaultValue;
        }

        #region Window and size

        private CPersistWindowStateInfo RetrieveWindowStateInfo()
        {
            CPersistWindowStateInfo result = new CPersistWindowStateInfo();
            result.WindowState = m_window.WindowState;
            // Maximized and minimized forms report their normal-state rectangle in RestoreBounds,
            // which is what must be restored later.
            switch (m_window.WindowState)
            {
                case FormWindowState.Normal:
                    result.Bounds = m_window.Bounds;
                    break;
                case FormWindowState.Maximized:
                    result.Bounds = m_window.RestoreBounds;
                    break;
                case FormWindowState.Minimized:
                    result.Bounds = m_window.RestoreBounds;
                    // A minimized form is saved as Normal so it reopens visible at its last normal
                    // place.
                    result.WindowState = FormWindowState.Normal;
                    break;
            }
            return result;
        }

        private void ApplyWindowStateInfo(CPersistWindowStateInfo info)
        {
            // A saved place that fits no current screen, for example after a monitor is removed,
            // falls back to the system's default location, and the saved size is not applied.
            if (!IsOnScreen(info))
            {
                m_window.StartPosition = FormStartPosition.WindowsDefaultLocation;
                return;
            }
            // Manual start position makes Windows Forms use the Location set here instead of
            // choosing its own.
            m_window.StartPosition = FormStartPosition.Manual;
            m_window.Location = info.Bounds.Location;
            m_window.Size = info.Bounds.Size;
            // The state is set after the normal bounds so a maximized form still restores to the
            // saved rectangle.
            m_window.WindowState = info.WindowState;
        }

        private bool IsOnScreen(CPersistWindowStateInfo info)
        {
            // Example: a working area at 0,0 sized 1920x1040 and saved bounds at -8,-8 sized
            // 800x600 give 0,0 sized 800x600, which fits, so info.Bounds is changed to that and
            // true is returned; bounds running past the right or bottom edge are not moved and
            // fail.
            foreach (Screen screen in Screen.AllScreens)
            {
                // A place just past the screen's top or left edge is moved onto that screen.
                Rectangle bounds = new Rectangle(new Point(Math.Max(info.Bounds.X, screen.WorkingArea.X), Math.Max(info.Bounds.Y, screen.WorkingArea.Y)), info.Bounds.Size);
                if (screen.WorkingArea.Contains(bounds))
                {
                    info.Bounds = bounds;
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
