namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized field for a custom drawer, carrying a title and file extension.
    /// </summary>
    public class FilePathAttribute : PropertyAttribute
    {
        public string title;
        public string extension;

        public FilePathAttribute(string title, string ext)
        {
            this.title = title;
            this.extension = ext;
        }
    }
}
