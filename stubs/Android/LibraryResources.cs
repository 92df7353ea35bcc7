// Stand-in for the Resource classes of the Android libraries the app links (AuditApp.Android,
// MvvmCross.Binding.Droid, MvvmCross.Plugins.Sqlite.Droid, SQLite.Net.Platform.XamarinAndroid; not
// served here): settable static fields that the app's Resource.UpdateIdValues fills with its ids.
namespace AuditApp.Android
{
    public partial class Resource
    {
        public partial class Id
        {
            public static int intercept_suggestion_comment;
            public static int intercept_suggestion_done;
            public static int intercept_suggestion_header;
            public static int intercept_suggestion_id;
        }

        public partial class Layout
        {
            public static int intercept_suggestion_layout;
        }

        public partial class String
        {
            public static int library_name;
        }

        public partial class Style
        {
            public static int intercept_suggestion_background;
            public static int intercept_suggestion_commentstyle;
            public static int intercept_suggestion_donebuttonstyle;
            public static int intercept_suggestion_headerstyle;
            public static int intercept_suggestion_idstyle;
        }
    }
}

namespace MvvmCross.Binding.Droid
{
    public partial class Resource
    {
        public partial class Attribute
        {
            public static int MvxBind;
            public static int MvxDropDownItemTemplate;
            public static int MvxGroupItemTemplate;
            public static int MvxItemTemplate;
            public static int MvxLang;
            public static int MvxSource;
            public static int MvxTemplate;
        }

        public partial class Id
        {
            public static int MvvmCrossTagId;
            public static int MvxBindingTagUnique;
        }

        public partial class Styleable
        {
            public static int[] MvxBinding;
            public static int MvxBinding_MvxBind;
            public static int MvxBinding_MvxLang;
            public static int[] MvxControl;
            public static int MvxControl_MvxTemplate;
            public static int[] MvxExpandableListView;
            public static int MvxExpandableListView_MvxGroupItemTemplate;
            public static int[] MvxImageView;
            public static int MvxImageView_MvxSource;
            public static int[] MvxListView;
            public static int MvxListView_MvxDropDownItemTemplate;
            public static int MvxListView_MvxItemTemplate;
        }
    }
}

namespace MvvmCross.Plugins.Sqlite.Droid
{
    public partial class Resource
    {
        public partial class String
        {
            public static int ApplicationName;
            public static int Hello;
        }
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public partial class Resource
    {
        public partial class String
        {
            public static int ApplicationName;
            public static int Hello;
        }
    }
}
