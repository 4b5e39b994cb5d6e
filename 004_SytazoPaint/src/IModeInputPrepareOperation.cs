/*
 * Mode operation called just before input starts and again after it completes, so it can set up
 * and tear down its work around each input.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 表示具有输入（事件）准备（事件）功能的操作。不同于 IModeInputOperation，IModeInputPrepareOperation 的操作
    /// 一定要为输入（事件）的前、后进行准备工作
    /// </summary>
    public interface IModeInputPrepareOperation : IModeOperation
    {
        void OnInputStarting(ModeInputEventArgs e);

        void OnInputCompleted(ModeInputEventArgs e);
    }
}
