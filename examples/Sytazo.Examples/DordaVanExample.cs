/*
 * Demonstrates explorer file filters and, on Windows, WPF toasts, dialogs and explorer controls.
 * The filter command lists the files of a folder whose extension is among the filter's patterns.
 * The toast, notify and explorer commands run a WPF job on an STA thread of its own and return its
 * exit code. In the explorer window, the shared current folder and filter drive one Show routine
 * that refills the file list and the breadcrumb. Root clicks, breadcrumb clicks, Back, filter
 * changes and folder double-clicks all call that routine. The window's Closed event completes the
 * task that ends the application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sytazo.DordaVan.Controls;
using Sytazo.DordaVan.Explorer;
using Sytazo.GurnetUI.EasiNote;

namespace Sytazo.Examples
{
    /// <summary>
    /// Sytazo.DordaVan: which files of a folder an explorer filter (Image, Media, DisplayAll, ...) lets through,
    /// by their extensions; and, on Windows, its toasts, notification contents and file explorer controls.
    /// </summary>
    public static class DordaVanExample
    {
        /// <summary>
        /// Returns 0 when it succeeds, 1 when a Windows command runs elsewhere, and 2 for a usage
        /// error.
        /// </summary>
        public static int Run(string[] args)
        {
            // && binds tighter than ||, so only the explorer command needs an existing folder;
            // toast and notify take any text as their second argument.
            if (args.Length == 2 && (args[0] == "toast" || args[0] == "notify" || args[0] == "explorer" && Directory.Exists(args[1])))
            {
                // This check returns before DordaVanWindows is touched, so on other platforms none
                // of its WPF types are needed.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    Console.WriteLine($"dordavan {args[0]} needs Windows: Sytazo.DordaVan's toasts, dialogs and explorer are WPF");
                    return 1;
                }
                return DordaVanWindows.Run(args[0], args[1]);
            }
            // Anything that is not a well-formed filter command with a parsable filter name and an
            // existing folder gets the usage text, which lists every filter name.
            if (args.Length != 3 || args[0] != "filter" || !Enum.TryParse(args[1], out EasiFilterType type) || !Directory.Exists(args[2]))
            {
                Console.WriteLine("usage: dordavan filter <" + string.Join("|", Enum.GetNames(typeof(EasiFilterType))) + "> <folder>");
                Console.WriteLine("       dordavan toast <text> | dordavan notify <text> | dordavan explorer <folder> (Windows)");
                return 2;
            }

            // The filter is built from the enum value, and its type and patterns are printed
            // before the matching files.
            var filter = FileFilterExtension.GetFileFilter(type);
            Console.WriteLine($"{filter.Type}: {string.Join(" ", filter.Patterns)}");
            // Files are sorted by name without regard to case, so the output order does not depend
            // on the order the file system returns.
            foreach (var file in Directory.GetFiles(args[2]).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                if (Lets(filter, file))
                {
                    Console.WriteLine(Path.GetFileName(file));
                }
            }

            return 0;
        }

        /// <summary>Whether the filter lets the file through: its extension, in any case, is one of the filter's.</summary>
        internal static bool Lets(FileFilter filter, string file) =>
            filter.Patterns.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Sytazo.DordaVan's WPF jobs, each in a WPF application of its own on an STA thread; what the user picks is printed.
    /// Kept apart from <see cref="DordaVanExample"/> so that nothing here is loaded where WPF is missing.
    /// </summary>
    internal static class DordaVanWindows
    {
        /// <summary>
        /// Blocks the calling thread until the WPF job has finished and its application has shut
        /// down.
        /// </summary>
        public static int Run(string command, string argument)
        {
            // This stays 1 if the job throws; it is written on the STA thread and read only after
            // Join.
            var exitCode = 1;
            var thread = new Thread(() =>
            {
                // With explicit shutdown, closing a toast, dialog or window does not end the
                // application; only the Shutdown call in the finally block does.
                var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                // The async handler runs on the application's dispatcher, so each await resumes
                // there while Run keeps pumping messages.
                app.Startup += async (_, _) =>
                {
                    try
                    {
                        // Any command other than toast or notify runs the explorer, because Run
                        // only passes these three.
                        exitCode = command == "toast" ? await ToastAsync(argument)
                            : command == "notify" ? await NotifyAsync(argument)
                            : await ExploreAsync(argument);
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(exception);
                    }
                    finally
                    {
                        // Shutting down even after an exception lets app.Run return and the thread
                        // end, so Join cannot hang.
                        app.Shutdown();
                    }
                };
                app.Run();
            });
            // WPF needs an STA thread, and the apartment state must be set before the thread
            // starts.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The thread is joined before exitCode is read, so the value read is the one the job
            // set.
            thread.Join();
            return exitCode;
        }

        /// <summary>The dialog provider's info and each kind of toast, one after another, without an owner window.</summary>
        private static async Task<int> ToastAsync(string text)
        {
            // The provider is disposed when the method returns, after the last toast's delay.
            using var provider = new EasiDialogProvider();
            // Each entry pairs a printed label with a call that shows one kind of toast; only the
            // last call passes true as its third argument.
            var toasts = new (string Kind, Action Show)[]
            {
                ("info", () => provider.ShowInfo(text)),
                ("toast", () => provider.ShowToast(text, null, false, false)),
                ("successful", () => provider.ShowSuccessfulToast(text, null, false, false)),
                ("warning", () => provider.ShowWarningToast(text, null, false, false)),
                ("error", () => provider.ShowErrorToast(text, null, false, false)),
                ("only text, display size", () => provider.ShowOnlyTextToast(text, null, true, false)),
            };
            foreach (var (kind, show) in toasts)
            {
                Console.WriteLine(kind);
                show();
                // Each toast gets 3.5 seconds before the next one is shown, so the six take about
                // 21 seconds in all.
                await Task.Delay(3500);
            }
            return 0;
        }

        /// <summary>The three notification contents in the provider's content dialogs.</summary>
        private static async Task<int> NotifyAsync(string text)
        {
            using var provider = new EasiDialogProvider();
            // The dialog's result is awaited before the next dialog opens, so the three dialogs
            // appear one after another.
            var plain = await provider.ShowMessageContentDialogAsync(new GurnetMessageViewModel
            {
                Title = nameof(NotificationContent),
                Content = new NotificationContent(text, "a detail line, cut at 360 px; its tooltip has the text", toolTip: text),
            });
            Console.WriteLine($"{nameof(NotificationContent)}: {plain.Result}");

            // The option's IsSelected is bound two-way to the icon content's check control, so
            // after the dialog it holds what the user left checked.
            var dontAsk = new NotificationOption("do not ask again", 0);
            var icon = await provider.ShowCommonMessageContentDialogAsync(new GurnetCommonMessageViewModel
            {
                Title = nameof(IconNotificationContent),
                Content = new IconNotificationContent(null, text, "a warning detail", true, dontAsk.Content,
                    new Binding(nameof(NotificationOption.IsSelected)) { Source = dontAsk, Mode = BindingMode.TwoWay }),
                IsCloseButtonVisible = true,
            });
            Console.WriteLine($"{nameof(IconNotificationContent)}: {icon.Result}, {dontAsk.Content}: {dontAsk.IsSelected}");

            // The three options carry the values 0, 1 and 2, and the second one has an extra line
            // of text.
            var selection = new SelectionNotificationContent(text,
                new NotificationOption("keep both", 0), new NotificationOption("replace", " (the old one is lost)", 1), new NotificationOption("skip", 2));
            var chosen = await provider.ShowMessageContentDialogAsync(new GurnetMessageViewModel { Title = nameof(SelectionNotificationContent), Content = selection });
            // SelectionIndex and SelectionOption are read after the dialog closes and show which
            // option the user picked.
            Console.WriteLine($"{nameof(SelectionNotificationContent)}: {chosen.Result}, option {selection.SelectionIndex} \"{selection.SelectionOption}\"");
            return 0;
        }

        /// <summary>
        /// The explorer controls over the folder: roots (the folder and the drives), the path, the filters and the files.
        /// Double-clicking a folder opens it; double-clicking a file prints it. Closing the window ends the example.
        /// </summary>
        private static Task<int> ExploreAsync(string folder)
        {
            // The window is created inside Startup on the STA thread that owns the application.
            var window = new Window { Width = 900, Height = 600 };
            // The first root is the full path of the given folder, followed by every drive that is
            // ready, each as a disk root item.
            var roots = new NavigationList
            {
                ItemsSource = new[] { Path.GetFullPath(folder) }.Concat(DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.Name))
                    .Select(path => new RootItem { Name = path, Type = RootType.Disk }).ToList(),
            };
            var breadCrumb = new BreadCrumb();
            ((Button)breadCrumb.FindName("BackButton")).Content = "\u2190";
            var filterHeader = new FileFilterHeader();
            // The radio buttons are looked up by name in the header and given readable labels.
            foreach (var (button, label) in new[] { ("AllButton", "All"), ("ImageButton", "Image"), ("AudioVideoButton", "Audio and video"), ("FileButton", "Documents") })
                ((RadioButton)filterHeader.FindName(button)).Content = label;
            var filters = new FilterControl();
            ((ItemsControl)filters.FindName("MainContainer")).Items.Add(filterHeader);
            // The explorer's ItemsSource is set by Show and not here.
            var explorer = new FileExplorer { HintText = "(no files)" };

            // Show and every handler share these two values; current is null until the first Show
            // succeeds, and a null filter lets every file through.
            string current = null;
            FileFilter filter = null;
            // Lists a folder with its subfolders first and then its files that pass the filter,
            // then updates the title and the breadcrumb. A folder that cannot be read leaves all
            // of these as they were.
            void Show(string path)
            {
                try
                {
                    // Folders get size 0. ToList runs the whole query inside the try, so an
                    // IOException or UnauthorizedAccessException from listing or from reading a
                    // file's length is caught here.
                    explorer.ItemsSource = Directory.GetDirectories(path).Select(d => Item(new DirectoryInfo(d), FileType.Folder, 0))
                        .Concat(Directory.GetFiles(path)
                            .Where(f => filter == null || DordaVanExample.Lets(filter, f))
                            .Select(f => new FileInfo(f)).Select(f => Item(f, FileType.File, f.Length)))
                        .ToList();
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    // Returning here keeps current, the title and the breadcrumb on the last
                    // folder that could be shown.
                    Console.WriteLine(exception.Message);
                    return;
                }
                // The chained assignment sets both the window title and current to the path.
                current = window.Title = path;
                var crumbs = new List<BreadCrumbItem>();
                // The breadcrumb is built from the leaf upward, with each parent inserted at the
                // front; for example C:\a\b gives C:\, then a, then b.
                for (var dir = new DirectoryInfo(path); dir != null; dir = dir.Parent)
                    crumbs.Insert(0, new BreadCrumbItem { Name = dir.Name, Path = dir.FullName });
                breadCrumb.ItemsSource = crumbs;
            }

            roots.ItemClick += (_, e) => Show(e.RootItem.Name);
            breadCrumb.Selected += (_, e) => Show(e.BreadCrumbItem.Path);
            // At a root, GetParent returns null, so Back shows the current folder again.
            breadCrumb.BackClick += (_, _) => Show(Directory.GetParent(current)?.FullName ?? current);
            // A filter change stores the new filter, prints its patterns and lists the current
            // folder again through it.
            filterHeader.FilterChanged += (_, e) =>
            {
                filter = e.FileFilter;
                Console.WriteLine($"filter {filter.Type}: {string.Join(" ", filter.Patterns)}");
                Show(current);
            };
            explorer.SelectionChanged += (_, e) => Console.WriteLine("selected " + string.Join(", ", e.FileItems.Select(f => f.Name.Content)));
            // Double-clicking a folder opens it in the same view; double-clicking a file only
            // prints its path.
            explorer.DoubleClicked += (_, e) =>
            {
                if (e.FileItem.Type == FileType.Folder)
                    Show(e.FileItem.Path);
                else
                    Console.WriteLine("opened " + e.FileItem.Path);
            };

            // The breadcrumb and the filter bar are stacked together and docked at the top.
            var top = new StackPanel();
            top.Children.Add(breadCrumb);
            top.Children.Add(filters);
            // The top panel is added first, so it spans the full width; the roots dock to the left
            // below it, and the explorer, added last, fills the rest of the space.
            var layout = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(roots, Dock.Left);
            layout.Children.Add(top);
            layout.Children.Add(roots);
            layout.Children.Add(explorer);
            window.Content = layout;

            // This task completes when the window closes; the Startup handler awaits it and then
            // shuts the application down.
            var closed = new TaskCompletionSource<int>();
            window.Closed += (_, _) => closed.TrySetResult(0);
            // The first folder is listed before the window is shown, so the window opens with its
            // content already in place.
            Show(Path.GetFullPath(folder));
            window.Show();
            return closed.Task;
        }

        /// <summary>
        /// Builds an explorer item with the full path, type, size and last write time, and shows
        /// the file or folder name through the item's Name content.
        /// </summary>
        private static FileItem Item(FileSystemInfo info, FileType type, long size)
        {
            var item = new FileItem { Path = info.FullName, Type = type, Size = size, DateTime = info.LastWriteTime };
            item.Name.Content = info.Name;
            return item;
        }
    }
}
