/*
 * Board setting that turns the board's automatic translate animation on or off. Setting the flag
 * lazily creates one BoardAutoTranslator bound to the board, starts or stops it, and then stores
 * the new value.
 */
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 画板边界设置
/// </summary>
public class BoardBoundsMonitorSettings: BoardSettings
{
    private Features.Controls.Navigation.AttractiveSpotTranslator.BoardAutoTranslator _autoTranslator;
    private bool _isTranslateAnimationEnabled;

    /// <summary>
    /// 指示是否启用画板自动平移动画
    /// </summary>
    public bool IsTranslateAnimationEnabled
    {
        get { return _isTranslateAnimationEnabled; }
        set
        {
            if (_isTranslateAnimationEnabled == value)
            {
                return;
            }

            // The translator is created on the first real change and reused afterwards, so
            // repeated toggles start and stop the same instance.
            if (_autoTranslator == null)
            {
                _autoTranslator =
                    new Features.Controls.Navigation.AttractiveSpotTranslator.BoardAutoTranslator(Board);
            }

            if (value)
            {
                _autoTranslator.Start();
            }
            else
            {
                _autoTranslator.Stop();
            }

            // The flag is stored only after Start or Stop runs, so the early return above skips a
            // value that is already in effect.
            SetValue(ref _isTranslateAnimationEnabled, value, nameof(IsTranslateAnimationEnabled));
        }
    }
}
