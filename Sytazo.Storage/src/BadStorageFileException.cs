/*
 * Exception for storage content that cannot be read, which shortens the content in Message but
 * shows all of it in ToString.
 */
namespace Sytazo.Storage
{
    public class BadStorageFileException : StorageException
    {
        public string Content { get; set; }

        public override string Message
        {
            get { return "Cannot Read Content:\"" + SubString(Content) + "\""; }
        }

        public override string ToString()
        {
            return string.Concat("无法识别的文档内容：" + (Content ?? string.Empty), "\n", base.ToString());
        }

        private string SubString(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return content == null ? "null" : "\" \"";
            }
            // Content longer than 11 characters is cut to its first 8 plus "...", so a
            // 12-character string shows as 11 characters; 11 characters or fewer are shown whole.
            return content.Length > 11 ? content.Substring(0, 8) + "..." : content;
        }
    }
}
