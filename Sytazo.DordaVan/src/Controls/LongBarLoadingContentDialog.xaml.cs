/*
 * Loading dialog whose tips, detail text, progress, loaded text and state flags are dependency
 * properties that callers update while work runs. The constructor sets IsIwb after
 * InitializeComponent. LoadCompleted marks success on the UI thread, waits the given time and then
 * hides the dialog.
 */
namespace Sytazo.DordaVan.Controls;

using Sytazo.Windows.Notifications;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

/// <summary>
/// LongBarLoadingContentDialog.xaml 的交互逻辑
/// </summary>
public partial class LongBarLoadingContentDialog : ContentDialog
{
    #region 依赖项
    /// <summary>
    /// Each of these properties starts at its default of null, 0 or false until a caller sets it.
    /// </summary>
    public static readonly DependencyProperty LoadingTipsProperty =
       DependencyProperty.Register(nameof(LoadingTips), typeof(string), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: null));
    public static readonly DependencyProperty LoadingTipsDetailProperty =
       DependencyProperty.Register(nameof(LoadingTipsDetail), typeof(string), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: null));
    /// <summary>
    /// An int with no coercion or range check in this class.
    /// </summary>
    public static readonly DependencyProperty ProgressValueProperty =
       DependencyProperty.Register(nameof(ProgressValue), typeof(int), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: 0));
    public static readonly DependencyProperty LoadedTipsProperty =
       DependencyProperty.Register(nameof(LoadedTips), typeof(string), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: null));
    public static readonly DependencyProperty IsIwbProperty =
       DependencyProperty.Register(nameof(IsIwb), typeof(bool), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: false));
    public static readonly DependencyProperty LoadingSuccessedProperty =
       DependencyProperty.Register(nameof(LoadingSuccessed), typeof(bool), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: false));
    public static readonly DependencyProperty IsLoadingTipsDetailSmallProperty =
       DependencyProperty.Register(nameof(IsLoadingTipsDetailSmall), typeof(bool), typeof(LongBarLoadingContentDialog),
           new PropertyMetadata(defaultValue: false));
    #endregion

    public LongBarLoadingContentDialog(bool isIwb)
    {
        this.InitializeComponent();
        // Assigned after InitializeComponent, so this value replaces any the markup set.
        this.IsIwb = isIwb;
    }

    public string LoadingTips
    {
        get => (string)this.GetValue(LoadingTipsProperty);

        set => this.SetValue(LoadingTipsProperty, value);
    }

    public string LoadingTipsDetail
    {
        get => (string)this.GetValue(LoadingTipsDetailProperty);

        set => this.SetValue(LoadingTipsDetailProperty, value);
    }

    public int ProgressValue
    {
        get => (int)this.GetValue(ProgressValueProperty);

        set => this.SetValue(ProgressValueProperty, value);
    }

    public string LoadedTips
    {
        get => (string)this.GetValue(LoadedTipsProperty);

        set => this.SetValue(LoadedTipsProperty, value);
    }

    public bool IsIwb
    {
        get => (bool)this.GetValue(IsIwbProperty);

        set => this.SetValue(IsIwbProperty, value);
    }

    public bool LoadingSuccessed
    {
        get => (bool)this.GetValue(LoadingSuccessedProperty);

        set => this.SetValue(LoadingSuccessedProperty, value);
    }

    public bool IsLoadingTipsDetailSmall
    {
        get => (bool)this.GetValue(IsLoadingTipsDetailSmallProperty);

        set => this.SetValue(IsLoadingTipsDetailSmallProperty, value);
    }

    /// <summary>
    /// Callers of this async void method cannot await it, and exceptions from the delay or Hide do
    /// not reach them. Dispatcher.Invoke runs the lambda on the UI thread and returns its Task,
    /// which is awaited. For example, TimeSpan.FromSeconds(1) keeps the success state visible for
    /// about a second before Hide.
    /// </summary>
    public async void LoadCompleted(TimeSpan timeSpan)
    {
        await System.Windows.Application.Current.Dispatcher.Invoke(async () =>
      {
          // Set before the delay so the success state stays shown while waiting.
          this.LoadingSuccessed = true;
          await Task.Delay(timeSpan);
          this.Hide();
      });
    }
}
