/*
 * Reference exception that reports the id of a resource that could not be found.
 */
namespace Sytazo.Storage
{
    public class ReferenceMissingException : ReferenceException
    {
        private readonly string _referenceId;

        public ReferenceMissingException(string referenceId)
        {
            _referenceId = referenceId;
        }

        /// <summary>
        /// 额外提供的 Message，比如：该引用的文件未找到
        /// </summary>
        public string ExtendMessage { get; set; } = string.Empty;

        /// <summary>
        /// ExtendMessage defaults to empty, so without it the text ends right after the sentence
        /// with the id.
        /// </summary>
        public override string Message
        {
            get { return "无法找到Id=" + _referenceId + "的资源。" + ExtendMessage; }
        }
    }
}
