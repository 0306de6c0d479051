using Microsoft.VisualBasic.ApplicationServices;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Net;
using System.Threading;

namespace Updater.My
{
    [StandardModule]
    [HideModuleName]
    [GeneratedCode("MyTemplate", "11.0.0.0")]
    internal sealed class MyProject
    {
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider =
            new ThreadSafeObjectProvider<MyComputer>();

        [HelpKeyword("My.Computer")]
        internal static MyComputer Computer => m_ComputerObjectProvider.GetInstance;

        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider =
            new ThreadSafeObjectProvider<MyApplication>();

        [HelpKeyword("My.Application")]
        internal static MyApplication Application => m_AppObjectProvider.GetInstance;

        private static readonly ThreadSafeObjectProvider<User> m_UserObjectProvider = new ThreadSafeObjectProvider<User>();

        [HelpKeyword("My.User")]
        internal static User User => m_UserObjectProvider.GetInstance;

        private static ThreadSafeObjectProvider<MyForms> m_MyFormsObjectProvider = new ThreadSafeObjectProvider<MyForms>();

        [HelpKeyword("My.Forms")]
        internal static MyForms Forms => m_MyFormsObjectProvider.GetInstance;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [MyGroupCollection("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
        internal sealed class MyForms
        {
            [ThreadStatic]
            private static Hashtable m_FormBeingCreated;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public Updater m_Updater;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Equals(object o)
            {
                return base.Equals(o);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            internal new Type GetType()
            {
                return typeof(MyProject.MyForms);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString()
            {
                return base.ToString();
            }

            [DebuggerHidden]
            private static T Create__Instance__<T>(T Instance) where T : Form, new()
            {
                bool RecordProjectError(Exception exception)
                {
                    ProjectData.SetProjectError(exception);
                    return true;
                }

                if (Instance == null || Instance.IsDisposed)
                {
                    if (m_FormBeingCreated != null)
                    {
                        if (m_FormBeingCreated.ContainsKey(typeof(T)))
                        {
                            throw new InvalidOperationException(Utils.GetResourceString("WinForms_RecursiveFormCreate"));
                        }
                    }
                    else
                    {
                        m_FormBeingCreated = new Hashtable();
                    }

                    m_FormBeingCreated.Add(typeof(T), null);
                    try
                    {
                        return new T();
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (RecordProjectError(ex) && ex.InnerException != null)
                    {
                        throw new InvalidOperationException(Utils.GetResourceString("WinForms_SeeInnerException", ex.InnerException.Message), ex.InnerException);
                    }
                    finally
                    {
                        m_FormBeingCreated.Remove(typeof(T));
                    }
                }
                return Instance;
            }

            [DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance) where T : Form
            {
                instance?.Dispose();
                instance = default;
            }

            public Updater Updater
            {
                get
                {
                    m_Updater = Create__Instance__(m_Updater);
                    return m_Updater;
                }

                set
                {
                    if (!ReferenceEquals(value, m_Updater))
                    {
                        if (value is not null)
                        {
                            throw new ArgumentException("Property can only be set to Nothing");
                        }

                        Dispose__Instance__(ref m_Updater);
                    }
                }
            }
        }

        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider =
            new ThreadSafeObjectProvider<MyWebServices>();

        [HelpKeyword("My.WebServices")]
        internal static MyWebServices WebServices => m_MyWebServicesObjectProvider.GetInstance;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class MyWebServices
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden]
            public override bool Equals(object o)
            {
                return base.Equals(o);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden]
            internal new Type GetType()
            {
                return typeof(MyProject.MyWebServices);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden]
            public override string ToString()
            {
                return base.ToString();
            }

            [DebuggerHidden]
            private static T Create__Instance__<T>(T instance) where T : new()
            {
                if (instance == null)
                {
                    return new T();
                }
                return instance;
            }

            [DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance)
            {
                instance = default;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComVisible(false)]
        internal sealed class ThreadSafeObjectProvider<T> where T : new()
        {
            [ThreadStatic]
            private static T m_ThreadStaticValue;

            internal T GetInstance
            {
                [DebuggerHidden]
                get
                {
                    if (m_ThreadStaticValue == null)
                    {
                        m_ThreadStaticValue = new T();
                    }

                    return m_ThreadStaticValue;
                }
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratedCode("MyTemplate", "11.0.0.0")]
    internal sealed class MyComputer : Microsoft.VisualBasic.Devices.Computer
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratedCode("MyTemplate", "11.0.0.0")]
    internal sealed class MyApplication : WindowsFormsApplicationBase
    {
        [STAThread]
        [DebuggerHidden]
        internal static void Main(string[] args)
        {
            MyProject.Application.Run(args);
        }

        [DebuggerStepThrough]
        protected override void OnCreateMainForm()
        {
            MainForm = MyProject.Forms.Updater;
        }
    }
}

namespace Updater
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class Updater : global::System.Windows.Forms.Form
    {
        public Updater()
        {
            Load += Updater_Load;
            WebClient = new WebClient();

            downloadpath = "";
            downloadUrl = "";
            savePath = "";
            checkIfDone = false;
            InitializeComponent();
        }

        [AccessedThroughProperty("WebClient")]
        private WebClient _WebClient;

        private WebClient WebClient
        {
            get
            {
                return _WebClient;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                var wcProgressHandler = new DownloadProgressChangedEventHandler(WebClient_DownloadProgressChanged);
                var wcDoneHandler = new AsyncCompletedEventHandler(WebClient_DownloadFileCompleted);
                if (_WebClient != null)
                {
                    _WebClient.DownloadProgressChanged -= wcProgressHandler;
                    _WebClient.DownloadFileCompleted -= wcDoneHandler;
                }

                _WebClient = value;
                if (_WebClient != null)
                {
                    _WebClient.DownloadProgressChanged += wcProgressHandler;
                    _WebClient.DownloadFileCompleted += wcDoneHandler;
                }
            }
        }

        private string downloadpath;
        private string downloadUrl;
        private string savePath;
        private bool checkIfDone;

        private void btnDownload_Click(object sender, EventArgs e)
        {
            if (string.Equals(btnDownload.Text, "Run", StringComparison.Ordinal))
            {
                global::System.Diagnostics.Process.Start(downloadpath);
                Thread.Sleep(2000);
                global::System.Windows.Forms.Application.Exit();
                return;
            }
            StartDownload();
        }

        public void StartDownload()
        {
            try
            {
                Thread.Sleep(1000);
                btnDownload.Enabled = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                downloadpath = global::System.IO.Path.Combine(global::System.Windows.Forms.Application.StartupPath, "GSaveLight.exe");
                Thread.Sleep(1000);
                downloadUrl = Environment.GetEnvironmentVariable("UPDATE_URL") ?? "https://downloads.example/update/GSaveLight.exe";
                savePath = downloadpath;
                try
                {
                    btnDownload.Enabled = false;
                    WebClient.DownloadFileAsync(new Uri(downloadUrl), savePath);
                }
                catch (Exception ex)
                {
                    global::System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
                    btnDownload.Enabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressBar1.Value = e.ProgressPercentage;
            lblProgress.Text = "Downloaded: " + e.ProgressPercentage + "%";
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                global::System.Windows.Forms.MessageBox.Show("Download cancelled.");
            }
            else if (e.Error != null)
            {
                global::System.Windows.Forms.MessageBox.Show("Error: " + e.Error.Message);
            }
            else
            {
                btnDownload.Text = "Run";
                btnDownload.Enabled = true;
                checkIfDone = true;
                global::System.Diagnostics.Process.Start(downloadpath);
                Thread.Sleep(1000);
                global::System.Windows.Forms.Application.Exit();
            }
            btnDownload.Enabled = true;
        }

        private void Updater_Load(object sender, EventArgs e)
        {
            StartDownload();
        }

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is not null)
                    components.Dispose();
                if (disposing && WebClient is not null)
                {
                    WebClient.Dispose();
                    WebClient = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private global::System.ComponentModel.IContainer components;

        [AccessedThroughProperty("lblProgress")]
        private global::System.Windows.Forms.Label _lblProgress;

        [AccessedThroughProperty("ProgressBar1")]
        private global::System.Windows.Forms.ProgressBar _ProgressBar1;

        [AccessedThroughProperty("btnDownload")]
        private global::System.Windows.Forms.Button _btnDownload;

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            lblProgress = new global::System.Windows.Forms.Label();
            ProgressBar1 = new global::System.Windows.Forms.ProgressBar();
            btnDownload = new global::System.Windows.Forms.Button();
            SuspendLayout();

            lblProgress.AutoSize = true;
            lblProgress.Location = new global::System.Drawing.Point(12, 38);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new global::System.Drawing.Size(15, 13);
            lblProgress.TabIndex = 5;
            lblProgress.Text = "%";

            ProgressBar1.Location = new global::System.Drawing.Point(11, 12);
            ProgressBar1.Name = "ProgressBar1";
            ProgressBar1.Size = new global::System.Drawing.Size(373, 23);
            ProgressBar1.TabIndex = 4;

            btnDownload.Location = new global::System.Drawing.Point(309, 41);
            btnDownload.Name = "btnDownload";
            btnDownload.Size = new global::System.Drawing.Size(75, 23);
            btnDownload.TabIndex = 3;
            btnDownload.Text = "Update";
            btnDownload.UseVisualStyleBackColor = true;

            AutoScaleDimensions = new global::System.Drawing.SizeF(6.0f, 13.0f);
            AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new global::System.Drawing.Size(396, 73);
            Controls.Add(lblProgress);
            Controls.Add(ProgressBar1);
            Controls.Add(btnDownload);
            Name = "Updater";
            ShowInTaskbar = false;
            StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Updater";
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual global::System.Windows.Forms.Label lblProgress
        {
            get
            {
                return _lblProgress;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblProgress = value;
            }
        }

        internal virtual global::System.Windows.Forms.ProgressBar ProgressBar1
        {
            get
            {
                return _ProgressBar1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ProgressBar1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Button btnDownload
        {
            get
            {
                return _btnDownload;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                var evHandler = new EventHandler(btnDownload_Click);
                if (_btnDownload != null)
                    _btnDownload.Click -= evHandler;
                _btnDownload = value;
                if (_btnDownload != null)
                    _btnDownload.Click += evHandler;
            }
        }
    }
}
