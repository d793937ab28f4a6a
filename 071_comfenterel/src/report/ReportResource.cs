namespace report {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode, CompilerGenerated]
    internal class ReportResource
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal ReportResource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return  resourceCulture;
            }
            set { resourceCulture = value;
            }
        }

        internal static Bitmap app_logo
        {
            get { return  (Bitmap) ResourceManager.GetObject("app_logo", resourceCulture);
            }
        }

        internal static string calendar
        {
            get {            return  ResourceManager.GetString("calendar", resourceCulture);
            }
        }

        internal static string calendar4ns
        {
            get {            return  ResourceManager.GetString("calendar4ns", resourceCulture);
            }
        }

        internal static string filter
        {
            get {            return  ResourceManager.GetString("filter", resourceCulture);
            }
        }

        internal static string input
        {
            get {            return  ResourceManager.GetString("input", resourceCulture);
            }
        }

        internal static string input4ns
        {
            get {            return  ResourceManager.GetString("input4ns", resourceCulture);
            }
        }

        internal static string olap
        {
            get { return  ResourceManager.GetString("olap", resourceCulture);
            }
        }

        internal static string olap4ns
        {
            get {            return  ResourceManager.GetString("olap4ns", resourceCulture);
            }
        }

        internal static string scroll4nsJS
        {
            get {            return  ResourceManager.GetString("scroll4nsJS", resourceCulture);
            }
        }

        internal static string scrollJS
        {
            get {            return  ResourceManager.GetString("scrollJS", resourceCulture);
            }
        }

        internal static string select
        {
            get {            return  ResourceManager.GetString("select", resourceCulture);
            }
        }

        internal static string select4ns
        {
            get {            return  ResourceManager.GetString("select4ns", resourceCulture);
            }
        }

        internal static string tree
        {
            get {            return  ResourceManager.GetString("tree", resourceCulture);
            }
        }

        internal static string tree4ns
        {
            get {            return  ResourceManager.GetString("tree4ns", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager manager = new System.Resources.ResourceManager("report35net.ReportResource", typeof(ReportResource).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }
    }
}
