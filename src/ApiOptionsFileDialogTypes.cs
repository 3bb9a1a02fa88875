/*
 * Plain option holders describe open, save and message-box dialogs, and ICommonControls declares
 * the calls that take them and return their results as tasks. Open and save options share the base
 * fields, and FileFilter groups extensions under one display name.
 */
namespace PriroTia.Common
{
    public abstract class BaseFileOptions
    {
        public bool modal;
        public string title;
        public string defaultPath;
        public string buttonLabel;
        public FileFilter[] filters;
        public string message;
    }

    public class OpenFileOptions : BaseFileOptions
    {
        public Properties properties;

        /// <summary>
        /// A struct, so each OpenFileOptions holds its own copy of these flags, and every flag
        /// starts false until set.
        /// </summary>
        public struct Properties
        {
            public bool openFile;
            public bool openDirectory;
            public bool multiSelections;
            public bool showHiddenFiles;
            public bool createDirectory;
            public bool promptToCreate;
            public bool noResolveAliases;
            public bool treatPackageAsDirectory;
        }
    }

    public class SaveFileOptions : BaseFileOptions
    {
        /// <summary>
        /// Starts true, unlike every other flag in these option types, which default to false.
        /// </summary>
        public bool showTagField = true;
        public string nameFieldLabel;
    }

    public class MessageBoxOptions
    {
        public bool modal;
        public MessageBoxType type;
        public string? title;
        public string[] buttons;
        public int defaultId;
        public string message;
        public string detail;
        public string checkboxLabel;
        public bool checkboxChecked;
        public string icon;
        public int cancelId;
        public bool noLink;
        public bool normalizeAccessKeys;
    }

    public enum MessageBoxType
    {
        none,
        info,
        error,
        question,
        warning
    }

    public struct FileFilter
    {
        public string name;
        public string[] extensions;

        /// <summary>
        /// The params array lets callers list extensions inline, so new FileFilter("Images", "png",
        /// "jpg") stores a two-element array.
        /// </summary>
        public FileFilter(string name, params string[] extensions)
        {
            this.name = name;
            this.extensions = extensions;
        }
    }

    public interface ICommonControls
    {
        System.Threading.Tasks.Task<string[]> ShowOpenDialog(OpenFileOptions options);
        System.Threading.Tasks.Task<string> ShowSaveDialog(SaveFileOptions options);
        System.Threading.Tasks.Task<(int, bool)> ShowMessageBox(MessageBoxOptions options);
        void ShowErrorBox(string title, string content);
    }
}
