/*
 * Castle DynamicProxy interceptor that lets a proxied call run only when the document manager's
 * current feature set includes a feature named after the called method.
 */
using System;
using Castle.DynamicProxy;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    [Obsolete("没有地方使用的不清真代码", true)]
    class DocumentInterceptor : IInterceptor
    {
        private DocumentManager _documentManager;

        internal void SetDocumentManager(DocumentManager documentManager)
        {
            _documentManager = documentManager;
        }

        public void Intercept(IInvocation invocation)
        {
            // Needs SetDocumentManager first, or _documentManager is null and this throws; when
            // the check fails, Proceed is skipped and the target method never runs.
            if (_documentManager.CurrentFeature.HasFeature(new Feature { invocation.Method.Name }))
            {
                invocation.Proceed();
            }
        }
    }
}
