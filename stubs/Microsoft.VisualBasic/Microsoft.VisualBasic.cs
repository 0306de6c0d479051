// Stand-in for the framework's Microsoft.VisualBasic, where Mono has none: only the members that Updater uses.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HideModuleNameAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MyGroupCollectionAttribute : Attribute
    {
        /// <summary>
        /// The arguments are dropped here, while the framework's attribute keeps them as
        /// properties.
        /// </summary>
        public MyGroupCollectionAttribute(string typeToCollect, string createInstanceMethodName, string disposeInstanceMethodName, string defaultInstanceAlias)
        {
        }
    }
}

namespace Microsoft.VisualBasic.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StandardModuleAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DesignerGeneratedAttribute : Attribute
    {
    }

    public sealed class ProjectData
    {
        private static Exception m_LastError;

        // Keeps the exception as the last error, as Visual Basic's Err object does.
        public static void SetProjectError(Exception ex)
        {
            m_LastError = ex;
        }
    }

    public sealed class Utils
    {
        private static readonly Dictionary<string, string> m_Resources = new Dictionary<string, string>
        {
            { "WinForms_RecursiveFormCreate", "The form refers to its own default instance while it is being created." },
            { "WinForms_SeeInnerException", "An error occurred while creating the form; see the inner exception. The error is: {0}" },
        };

        public static string GetResourceString(string ResourceKey, params string[] Args)
        {
            return string.Format(m_Resources[ResourceKey], Args);
        }
    }
}

namespace Microsoft.VisualBasic.Devices
{
    public class Computer
    {
    }
}

namespace Microsoft.VisualBasic.ApplicationServices
{
    public class User
    {
    }

    public class WindowsFormsApplicationBase
    {
        public Form MainForm { get; set; }

        protected virtual void OnCreateMainForm()
        {
        }

        // Creates the main form, then runs its message loop until it closes.
        public void Run(string[] commandLine)
        {
            // commandLine is ignored and no startup or shutdown events are raised, unlike the
            // framework's Run.
            OnCreateMainForm();
            Application.Run(MainForm);
        }
    }
}
