/*
 * Base element for media that points at a source URI and carries a file name. Assigning Source
 * stores the new value and calls the overridable OnSourceChanged hook. Subclasses can validate
 * with CheckSource and fill a missing name with CheckFileName. Both parse methods look up one
 * static interpreter list shared by every instance and use the first entry whose IsMatch accepts
 * the URI, so registration order sets priority. When nothing matches, the sync parse returns null
 * while the async parse returns the source unchanged.
 */
namespace Sytazo.Paint.Features.Elements
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using Sytazo.IO;
    using Sytazo.Paint.Features.Automation.Peer;
    using Sytazo.Paint.Features.Storage;
    using Sytazo.Paint.Framework;

    public class MultimediaElement : Element
    {
        /// <summary>
        /// Static list shared across all instances, in registration order; the earliest matching
        /// interpreter wins in both parse methods.
        /// </summary>
        private static readonly List<ISourceInterpreter> sourceInterpreters = new List<ISourceInterpreter>();

        private string _fileName;

        private Uri? _source;

        #region Public Properties

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// Virtual, so a subclass may replace the change-detection and hook call below.
        /// </summary>
        public virtual Uri? Source
        {
            get { return _source; }
            set
            {
                // 两者相同就返回，防止死循环
                if (Equals(value, _source))
                {
                    return;
                }

                // Reached only on a real change; Equals(null, null) is true, so assigning null
                // twice does not fire the hook.
                _source = value;
                OnSourceChanged();
            }
        }

        #endregion

        #region Public Methods

        protected virtual void OnSourceChanged()
        {
        }

        /// <summary>
        /// Throws when the source is null or relative, or when it is a file source written with the
        /// file scheme whose file does not exist.
        /// </summary>
        protected void CheckSource()
        {
            if (Source == null)
            {
                throw new InvalidOperationException($"{GetType().Name} source is null.");
            }

            // A relative URI is rejected before any file check, since IsFile and LocalPath need an
            // absolute URI.
            if (!Source.IsAbsoluteUri)
            {
                throw new FileNotFoundException(
                    $"{GetType().Name} source file is relative source, not support now. {Source.OriginalString}");
            }

            if (Source.IsFile && !File.Exists(Source.LocalPath) &&
                Source.OriginalString.StartsWith(Uri.UriSchemeFile, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new FileNotFoundException($"{GetType().Name} source file is not exists. {Source.OriginalString}");
            }
        }

        protected void CheckFileName()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(FileName))
                {
                    return;
                }

                if (Source.IsFile)
                {
                    FileName = Path.GetFileName(Source.LocalPath);
                }
            }
            catch (ArgumentException ex)
            {
                Log.Error($"CheckFileName\n {Source.LocalPath}", ex);
            }
            catch (Exception e)
            {
                Log.Error($"CheckFileName", e);
            }
        }

        /// <summary>
        /// Appends to the shared list under a lock; an interpreter added earlier keeps priority
        /// over one added later.
        /// </summary>
        public static void AddSourceInterpreter(ISourceInterpreter interpreter)
        {
            if (interpreter == null)
            {
                throw new ArgumentNullException("Source解析器不允许为null。");
            }

            lock (sourceInterpreters)
            {
                sourceInterpreters.Add(interpreter);
            }
        }

        /// <summary>
        /// Returns null both for a null source and when no interpreter matches, so callers cannot
        /// tell those two cases apart.
        /// </summary>
        protected Uri? ParseSource(Uri? source)
        {
            if (null == source)
            {
                return null;
            }

            ISourceInterpreter? interpreter = sourceInterpreters?.FirstOrDefault(item => item.IsMatch(source));
            if (null == interpreter)
            {
                return null;
            }

            return interpreter.ParseSource(source);
        }

        /// <summary>
        /// For a null source this returns a task whose result is null.
        /// </summary>
        protected internal static Task<Uri?>? ParseSourceAsync(Uri? source)
        {
            if (null == source)
            {
                return Task.FromResult<Uri?>(null);
            }

            ISourceInterpreter? interpreter = sourceInterpreters?.FirstOrDefault(item => item.IsMatch(source));
            if (null != interpreter)
            {
                return interpreter.ParseSourceAsync(source);
            }


            // With no matching interpreter, the source itself comes back as an already-completed
            // task.
            return Task.FromResult(source!)!;
        }

        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MultimediaElementAutomationPeer(this);
        }
    }
}
