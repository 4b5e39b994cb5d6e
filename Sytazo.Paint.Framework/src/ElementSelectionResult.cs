/*
 * A stack-only selection outcome of NotChanged, Success or Failed, with a message that the
 * constructor requires for Failed. IsSuccess counts NotChanged as success, and ThrowIfFailed turns
 * a failure into an InvalidOperationException carrying that message.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public readonly ref struct ElementSelectionResult
    {
        private readonly string errorMessage;
        private readonly ResultType result;

        public ElementSelectionResult(ResultType result, string errorMessage = null)
        {
            this.result = result;
            this.errorMessage = errorMessage;
            if (result == ResultType.Failed && string.IsNullOrWhiteSpace(errorMessage))
            {
                throw new ArgumentException("选择元素时如果失败，则必须同时指定失败的原因。", nameof(errorMessage));
            }
        }

        public ResultType Result
        {
            get { return result; }
        }

        public bool IsSuccess
        {
            get { return Result != ResultType.Failed; }
        }

        public void ThrowIfFailed()
        {
            if (!IsSuccess)
            {
                throw new InvalidOperationException(this.errorMessage);
            }
        }

        public enum ResultType
        {
            /// <summary>
            /// Zero is NotChanged, so default(ElementSelectionResult) reports success with no
            /// message.
            /// </summary>
            NotChanged = 0,
            Success = 1,
            Failed = 2,
        }
    }

}
