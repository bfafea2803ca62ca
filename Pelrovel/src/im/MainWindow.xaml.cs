/*
 * Code-behind for the application's main window: it routes menu clicks, Messenger messages and
 * global hotkeys to the dialogs and views the window owns. The constructor wires the menu events,
 * calls SetMessenger to register message handlers, and creates background workers for avatars and
 * for the final sync. StartupWindowHandler runs after login: it attaches the MainViewModel,
 * subscribes to its navigation edit events and starts the delayed upgrade check and avatar
 * downloads. Window_Loaded registers the two global hotkeys from registry settings. Closing hides
 * the window and runs a download-then-upload sync before shutdown, while logout tears the session
 * down and hands control to a Login window, which restarts this window on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using System.IO;
using System.Globalization;
using System.Reflection;
using Pelrovel.im.Utility;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.ViewModel;
using Pelrovel.DataAccess;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Interop;
using Pelrovel.im.RegisterHotKey;
using NLog;
using Pelrovel.im.View;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Pelrovel.Business;
using System.IO.IsolatedStorage;
using Ralvinia.Resources.Controls;
using Pelrovel.Business.Model;
using Newtonsoft.Json;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.im.Messages;
using Pelrovel.im.Presentation.View.Plan;
using Pelrovel.im.Presentation.View.Review;
using Pelrovel.im.Application.Messages;
using Pelrovel.im.Application;
using Pelrovel.im.Application.Messages.PlanMessages;
using Pelrovel.im.Application.Messages.ReviewingMessage;
using Pelrovel.im.Model;
using Pelrovel.Business.Util;
using System.Windows.Media.Media3D;

namespace Pelrovel.im
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// NLog logger named after this class, shared by every instance and by static members.
        /// </summary>
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        private HwndSource m_hwndSource;
        /// <summary>
        /// Single shared quick-add dialog. hotKeyQuickTask_OnHotKey creates it when null and reuses
        /// it otherwise; a SmartAddTaskDialog message or a logout sets it back to null so the next
        /// hotkey press builds a new one.
        /// </summary>
        internal static SmartAddTaskDialog _smartAddTaskDialog;

        /// <summary>
        /// Registered global hotkey for toggling the main window. SetWinShowHotKey and
        /// SetWinShowHotKeys replace it, and the Closed handler added in Window_Loaded disposes it.
        /// </summary>
        internal HotKey winShowHotkey;
        /// <summary>
        /// Registered global hotkey for the quick-add dialog, replaced by the SetQuickTaskHotKey
        /// methods and disposed when the window closes.
        /// </summary>
        internal HotKey quickTaskHotkey;
        /// <summary>
        /// Starts as the shared NewTaskDialog.TaskDialog, but each NewTaskViewModel message
        /// replaces it with a newly built dialog; logout only collapses whichever one is current.
        /// </summary>
        private NewTaskDialog newTaskDialog;
        private PlanPromptView dailyPlan;
        private DailyReviewPromptView dailyReviewingView;
        private DailyReviewHistoryReminderView _checkHistoryReviewView;
        /// <summary>
        /// Task taken from the last Conditions message that listed frozen task names; Freeze_Click
        /// and the frozen-date branch send it through the Messenger as a plain object.
        /// </summary>
        private Pelrovel.DataAccess.Task project;
        /// <summary>
        /// Runs the final DownloadAll/UploadAll sync on a background thread and shuts the
        /// application down when it completes.
        /// </summary>
        private BackgroundWorker _closingWorker;
        /// <summary>
        /// Set to true once the closing sync has completed, so taskBarIconMenuClose_Click never
        /// starts the sync a second time.
        /// </summary>
        private bool _closingSyncDone;
        /// <summary>
        /// Time of the last accepted show-window hotkey press, used to ignore repeats within 0.2
        /// seconds. The constructor sets it, so presses in the first 0.2 seconds after construction
        /// are also ignored.
        /// </summary>
        private DateTime _triggerTime;

            /// <summary>
            /// Win32 special handles for the hWndInsertAfter argument of SetWindowPos (-1 topmost,
            /// -2 not topmost, 0 top), followed by its flags for keeping size and position.
            /// </summary>
            static IntPtr HWND_TOPMOST = new IntPtr(-1);
            static IntPtr HWND_NOTOPMOST = new IntPtr(-2);
            static IntPtr HWND_TOP = new IntPtr(0);
            static int SWP_NOSIZE = 0x0001;
            static int SWP_NOMOVE = 0x0002;

            /// <summary>
            /// user32 imports. SetForegroundWindow is called from _smartAddTaskDialog_Activated
            /// with the handle of the quick-add dialog.
            /// </summary>
            [DllImport("User32.dll")]
            public extern static int FindWindow(String lpClassName, String lpWindowName);
            [DllImport("user32.dll")]
            public extern static int SetWindowPos(IntPtr hwnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);
            [DllImport("user32.dll")]
            public static extern int BringWindowToTop(IntPtr hwnd);
            [DllImport("user32.dll")]
            public static extern int SetForegroundWindow(IntPtr hWnd);
        


        /// <summary>
        /// Win32 interop for sizing a maximized window: it answers WM_GETMINMAXINFO so that the
        /// maximized bounds match the work area of the monitor the window is on.
        /// </summary>
        private sealed class NativeMethods
        {
            /// <summary>
            /// Has the signature of an HwndSource hook. Only WM_GETMINMAXINFO is handled and marked
            /// handled; every other message is left for default processing, and the return value is
            /// always zero.
            /// </summary>
            internal static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                const int WM_GETMINMAXINFO = 0x0024;
                switch (msg)
                {
                    case WM_GETMINMAXINFO:
                        WmGetMinMaxInfo(hwnd, lParam);
                        handled = true;
                        break;
                }

                return (IntPtr)0;
            }

            /// <summary>
            /// Reads the MINMAXINFO the system passes in lParam, overwrites the maximized position
            /// and size, and writes it back. Example: a 1920x1080 monitor at 0,0 with a 40-pixel
            /// taskbar along the bottom has work area 0,0-1920,1040, so the window maximizes at 0,0
            /// with size 1920x1040. With a 60-pixel taskbar on the left the work area is
            /// 60,0-1920,1080, giving position x 60 and width 1860.
            /// </summary>
            internal static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
            {
                MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

                const int MONITOR_DEFAULTTONEAREST = 2;
                // MONITOR_DEFAULTTONEAREST chooses the monitor closest to the window, so a window
                // partly off every screen still gets a monitor.
                IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                // When no monitor handle comes back, the structure is written back unchanged and
                // the system defaults stay in force.
                if (monitor != IntPtr.Zero)
                {
                    MONITORINFO monitorInfo = new MONITORINFO();
                    GetMonitorInfo(monitor, monitorInfo);
                    RECT rcWorkArea = monitorInfo.m_rcWork;
                    RECT rcMonitorArea = monitorInfo.m_rcMonitor;
                    // The maximized position is relative to the monitor's own top-left corner, so
                    // it is the offset of the work area inside the monitor and not a
                    // virtual-screen coordinate.
                    mmi.m_ptMaxPosition.m_x = Math.Abs(rcWorkArea.m_left - rcMonitorArea.m_left);
                    mmi.m_ptMaxPosition.m_y = Math.Abs(rcWorkArea.m_top - rcMonitorArea.m_top);
                    mmi.m_ptMaxSize.m_x = Math.Abs(rcWorkArea.m_right - rcWorkArea.m_left);
                    mmi.m_ptMaxSize.m_y = Math.Abs(rcWorkArea.m_bottom - rcWorkArea.m_top);
                }
                
                // Copies the edited structure back into the buffer the system supplied; without
                // this the changes would stay in the managed copy and have no effect.
                Marshal.StructureToPtr(mmi, lParam, true);
            }
            

            [DllImport("user32", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, UInt32 msg, IntPtr wParam, IntPtr lParam);

            [DllImport("User32")]
            internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
            [DllImport("user32")]
            internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

            /// <summary>
            /// Declared as a class so the marshaller passes it to GetMonitorInfo by reference, and
            /// the call can fill in the monitor and work rectangles.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal sealed class MONITORINFO
            {
                public int m_cbSize;
                public RECT m_rcMonitor;
                public RECT m_rcWork;
                public int m_dwFlags;
                public MONITORINFO()
                {
                    // GetMonitorInfo requires cbSize to hold the structure's size before the call,
                    // so the constructor sets it from the marshalled layout.
                    this.m_cbSize = Marshal.SizeOf(typeof(MONITORINFO));
                    this.m_rcMonitor = new RECT();
                    this.m_rcWork = new RECT();
                    this.m_dwFlags = 0;
                }
            }

            /// <summary>
            /// Sequential layout of four ints in left, top, right, bottom order, matching the Win32
            /// RECT that MONITORINFO embeds.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct RECT
            {
                public static readonly RECT Empty;
                public int m_left;
                public int m_top;
                public int m_right;
                public int m_bottom;
                public RECT(int left, int top, int right, int bottom)
                {
                    this.m_left = left;
                    this.m_top = top;
                    this.m_right = right;
                    this.m_bottom = bottom;
                }
                public RECT(RECT rcSrc)
                {
                    this.m_left = rcSrc.m_left;
                    this.m_top = rcSrc.m_top;
                    this.m_right = rcSrc.m_right;
                    this.m_bottom = rcSrc.m_bottom;
                }
            }

            /// <summary>
            /// Two ints in x, y order, matching the Win32 POINT used inside MINMAXINFO.
            /// </summary>
            private struct POINT
            {
                public int m_x;
                public int m_y;
                public POINT(int x, int y)
                {
                    this.m_x = x;
                    this.m_y = y;
                }
            }

            /// <summary>
            /// Field order must match the Win32 MINMAXINFO for PtrToStructure and StructureToPtr to
            /// map correctly; only m_ptMaxSize and m_ptMaxPosition are changed here.
            /// </summary>
            private struct MINMAXINFO
            {
                public POINT m_ptReserved;
                public POINT m_ptMaxSize;
                public POINT m_ptMaxPosition;
                public POINT m_ptMinTrackSize;
                public POINT m_ptMaxTrackSize;
            }
        }
        #region Delegates
        private ICommand _doubleClickTitleCommand;
        
        #endregion

        /// <summary>
        /// InitializeComponent has to run before any access to the named XAML elements or dialogs.
        /// The title-bar menu events are routed to the same handlers the taskbar menu uses, and all
        /// three background workers are created here but started elsewhere: the avatar workers by
        /// StartupWindowHandler and the closing worker by taskBarIconMenuClose_Click.
        /// </summary>
        public MainWindow()
        {

            // Seeds the hotkey debounce timestamp.
            _triggerTime = DateTime.Now;

            InitializeComponent();
            newTaskDialog = NewTaskDialog.TaskDialog;
            newTaskDialog.ShowInTaskbar = false;
            // Any close of the window first cleans up the view models and then goes through the
            // taskbar Close path, which hides the window and starts the final sync; OnClosing
            // leaves the close uncancelled.
            Closing += (s, e) =>
            {
                ViewModelLocator.Cleanup();
                taskBarIconMenuClose_Click(null, null);
            };
            this.OnClickLogoutMenuItem += MainWindow_OnClickLogoutMenuItem;
            this.OnClickCloseMenuItem += MainWindow_OnClickCloseMenuItem;
            this.OnClickSettingMenuItem += MainWindow_OnClickSettingMenuItem;
            this.OnClickPlanMenuItem += MainWindow_OnClickPlanMenuItem;
            this.OnClickReviewMenuItem += MainWindow_OnClickReviewMenuItem;
            this.OnClickPerformanceMenuItem += MainWindow_OnClickPerformanceMenuItem;
            this.OnClickNewContextMenuItem += MainWindow_OnClickNewContextMenuItem;
            this.OnClickNewTagMenuItem += MainWindow_OnClickNewTagMenuItem;
            this.OnClickNewProjectMenuItem += MainWindow_OnClickNewProjectMenuItem;
            this.OnClickNewGoalMenuItem += MainWindow_OnClickNewGoalMenuItem;
            this.OnClickSyncButton += MainWindow_OnClickSyncButton;

            // Message handlers are registered once per window instance, before any view model can
            // send.
            SetMessenger();

            _avatarWorker = new BackgroundWorker();
            _avatarWorker.DoWork += new DoWorkEventHandler(_avatarWorker_DoWork);
            _avatarWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_avatarWorker_RunWorkerCompleted);

            _contactAcatarWorker = new BackgroundWorker();
            _contactAcatarWorker.DoWork += new DoWorkEventHandler(_contactAcatarWorker_DoWork);
            _contactAcatarWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_contactAcatarWorker_RunWorkerCompleted);

            _closingWorker = new BackgroundWorker();
            _closingWorker.DoWork += new DoWorkEventHandler(_closingWorker_DoWork);
            _closingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_closingWorker_RunWorkerCompleted);
           

        }


        /// <summary>
        /// Runs on the UI thread after the sync. It sets the flag before calling Shutdown so a
        /// close request raised during shutdown does not start the worker again. BackgroundWorker
        /// raises this event even when DoWork threw, so shutdown follows a failed sync as well.
        /// </summary>
        private void _closingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _closingSyncDone = true;
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs on a worker thread: it first downloads everything from the server, then uploads
        /// local changes, both through the shared Api instance.
        /// </summary>
        private void _closingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Api.GetApi().DownloadAll(false);
            Api.GetApi().UploadAll();
        }

        /// <summary>
        /// Requires DataContext to be a MainViewModel; before StartupWindowHandler has run, or
        /// after logout, vm is null.
        /// </summary>
        private void MainWindow_OnClickSyncButton(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            vm.FetchDataFromServer(sender, e);
        }

        /// <summary>
        /// The title-bar "new" items reuse the taskbar menu handlers and pass null sender and args,
        /// which those handlers do not read.
        /// </summary>
        private void MainWindow_OnClickNewGoalMenuItem(object sender, RoutedEventArgs e)
        {
            taskBarIconMenuAddGoal_Click(null, null);
        }

        private void MainWindow_OnClickNewProjectMenuItem(object sender, RoutedEventArgs e)
        {
            taskBarIconMenuAddProject_Click(null, null);
        }

        private void MainWindow_OnClickNewTagMenuItem(object sender, RoutedEventArgs e)
        {
            taskBarIconMenuAddTag_Click(null, null);
        }

        private void MainWindow_OnClickNewContextMenuItem(object sender, RoutedEventArgs e)
        {
            taskBarIconMenuAddContext_Click(null, null);
        }

        private void MainWindow_OnClickPerformanceMenuItem(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Keeps at most one daily review window. The first click creates it for today's date and
        /// records it as open; later clicks only focus the existing one until its Closing handler
        /// clears the flag.
        /// </summary>
        private void MainWindow_OnClickReviewMenuItem(object sender, RoutedEventArgs e)
        {


            if (!isDailyReviewViewOpen)
            {

                _dailyReviewView = new DailyReviewView();
                // Uses DateTime.Now.Date so the review always belongs to the current day with the
                // time of day dropped.
                _dailyReviewView.DataContext = DailyReviewViewModel.CreateInstance(DateTime.Now.Date);
                _dailyReviewView.Closing += _dailyReviewView_Closing;
                _dailyReviewView.Show();

                isDailyReviewViewOpen = true;
            }
            else
            {
                _dailyReviewView.Focus();
            }

        }

        /// <summary>
        /// Clears the open flag so the next menu click builds a new review window, then broadcasts
        /// CloseDailyPlanMessage so its subscribers can refresh.
        /// </summary>
        private void _dailyReviewView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isDailyReviewViewOpen = false;
            //刷新晚间Plan面板
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CloseDailyPlanMessage>(new CloseDailyPlanMessage());
        }


        /// <summary>
        /// Current daily review window; it keeps pointing at the closed window after close, and
        /// only isDailyReviewViewOpen tells whether it is live.
        /// </summary>
        private DailyReviewView _dailyReviewView;
        private bool isDailyReviewViewOpen = false;

        /// <summary>
        /// Current daily plan window, created on the first Plan menu click and recreated after each
        /// close.
        /// </summary>
        private DailyPlanView _dailyPlanView;
        /// <summary>
        /// Read-only access to the plan window. It is null before the first open and can refer to a
        /// window that has already closed.
        /// </summary>
        public DailyPlanView DailyPlanView
        {
            get { return _dailyPlanView; }
        }
        /// <summary>
        /// Guards against opening a second plan window; cleared by _dailyPlanView_Closing.
        /// </summary>
        private bool isDailyPlanViewOpen = false;
        /// <summary>
        /// 显示日程规划面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_OnClickPlanMenuItem(object sender, RoutedEventArgs e)
        {

            // Same single-instance pattern as the review window: create and show when closed,
            // otherwise focus. The plan window shares the DailyPlanViewModel.Instance singleton
            // across openings.
            if (!isDailyPlanViewOpen)
            {

                _dailyPlanView = new DailyPlanView();
                _dailyPlanView.DataContext = DailyPlanViewModel.Instance;
                _dailyPlanView.Closing += _dailyPlanView_Closing;
                _dailyPlanView.Show();

                isDailyPlanViewOpen = true;
            }
            else
            {
                _dailyPlanView.Focus();
            }

        }

        /// <summary>
        /// Clears the open flag and sends the same CloseDailyPlanMessage the review window sends on
        /// close.
        /// </summary>
        private void _dailyPlanView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isDailyPlanViewOpen = false;

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CloseDailyPlanMessage>(new CloseDailyPlanMessage());
        }

        /// <summary>
        /// 显示设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_OnClickSettingMenuItem(object sender, RoutedEventArgs e)
        {
            // The settings menu item follows the same path as the settings button.
            SettingBtn_Click(null, null);
        }



        /// <summary>
        /// Closing from the menu hides the window and runs the final sync rather than closing it at
        /// once.
        /// </summary>
        private void MainWindow_OnClickCloseMenuItem(object sender, RoutedEventArgs e)
        {
            taskBarIconMenuClose_Click(null, null);
        }

        private void MainWindow_OnClickLogoutMenuItem(object sender, RoutedEventArgs e)
        {
            taskBarIconMenuLogout_Click(null, null);
        }



        /// <summary>
        /// Registers this window with the default Messenger for each message type it reacts to.
        /// Handlers that show UI mostly post their work through Dispatcher.BeginInvoke at
        /// Background priority, which lets senders on any thread use them. Several of them show a
        /// modal dialog and then collapse foreBorder afterwards.
        /// </summary>
        public void SetMessenger()
        {


            // The Conditions flags are checked independently, so one message can trigger several
            // actions, for example a logout and an account alert together.
            Messenger.Default.Register<Conditions>(this, (str) =>
            {
                if (str.HasChangePassword)
                {
                    // Logout is queued on the dispatcher instead of run inline, so it happens
                    // after the sender's current work on the UI thread has finished.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandlerLogout();
                    }), System.Windows.Threading.DispatcherPriority.Background, null);
                }
                if (str.ServiceIsWrong)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Alert.Show(AlertType.Alert, App.Message("UseLink"));
                    }), System.Windows.Threading.DispatcherPriority.Background, null);
                }
                if (str.AccountExpired)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Alert.Show(AlertType.Alert, App.Message("AccountRequired"));
                    }), System.Windows.Threading.DispatcherPriority.Background, null);
                }
                // The queued action reads the project field when it runs, not when it is queued.
                // The field is assigned right after queueing, so the action sees this message's
                // task.
                if (str.FreezonTaskNames != "" && str.FreezonTaskNames != null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // With no frozen date stored in the registry, the user is asked to confirm
                        // through an alert whose OK button calls Freeze_Click. When a date already
                        // exists, the task is sent straight away without asking.
                        if (RegistryUtils.GetFrozenDate() == null)
                        {
                            Alert.Show(App.Message("MenuFreezon"), App.Message("ProjectDeleteViewOK"), App.Message("ProjectDeleteViewCancel"), Freeze_Click, true);
                        }
                        else
                        {
                            Messenger.Default.Send<object>(project);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background, null);
                    project = str.task;
                }
                // Unlike the other branches, this alert is shown directly on the thread that sent
                // the message.
                if (str.WebError)
                {
                    Alert.Show(AlertType.Alert, str.ErrorMessage);
                }
            });

            // Any string sent through the default Messenger ends up here: "Show" restores and
            // activates the window, and every other non-empty string is shown as an alert. The
            // empty string is ignored.
            Messenger.Default.Register<string>(this, (str) =>
            {
                if (str == "Show")
                {
                    if (this == null) { return; }
                    // A minimized window is restored before activation, and a hidden one is shown
                    // first, because Activate alone brings neither back into view.
                    if (this.WindowState == WindowState.Minimized)
                    {
                        this.WindowState = WindowState.Normal;
                    }
                    if (this.Visibility == Visibility.Hidden)
                    {
                        this.Show();
                    }
                    this.Activate();
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (str != "")
                        {
                            Alert.Show(AlertType.Alert, str);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background, null);
                }
            });

            // Receiving a MainViewModel opens the advanced filter dialog with a new filter view
            // model; the message's view model itself is not used. foreBorder stays visible for as
            // long as the modal dialog is open.
            Messenger.Default.Register<MainViewModel>(this, (vm) =>
            {
                AdvancedFilterDialog advancedFilter = new AdvancedFilterDialog();
                advancedFilter.Owner = this;
                advancedFilter.ShowInTaskbar = false;
                var filterViewModel = new AdvancedFilterViewModel();
                advancedFilter.DataContext = filterViewModel;
                foreBorder.Visibility = Visibility.Visible;
                advancedFilter.ShowDialog();
                foreBorder.Visibility = Visibility.Collapsed;
            });

            // Builds a new task dialog for every request instead of reusing the previous one. The
            // note, tag text and tag chips are reset, and chips for the view model's selected tags
            // are added before the dialog is shown modally.
            Messenger.Default.Register<NewTaskViewModel>(this, (vm) =>
            {
                newTaskDialog = new NewTaskDialog();
                newTaskDialog.ShowInTaskbar = false;
                newTaskDialog.Owner = this;
                newTaskDialog.NoteTb.Clear();

                newTaskDialog.DataContext = vm;
                newTaskDialog.tbTagTb.Text = string.Empty;

                int ic = newTaskDialog.TagWrapPanel.Children.Count;
                // Removes every child of the tag panel except the last, working downward so each
                // removal leaves the remaining lower indices unchanged. With four children,
                // indices 2, 1 and 0 are removed and the original last child remains.
                for (int i = ic - 2; i >= 0; i--)
                {
                    newTaskDialog.TagWrapPanel.Children.RemoveAt(i);
                }

                foreach (TagShowModel model in vm.SelectedTags)
                {
                    Border brd = new Border()
                    {
                        Background = Brushes.LightBlue,
                        Padding = new Thickness(2),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        Margin = new Thickness(0, 0, 5, 3.0),
                        CornerRadius = new CornerRadius(10),
                        Height = 20,
                    };
                    TextBlock txt = new TextBlock()
                    {
                        Text = model.TagName,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                    };

                    brd.Child = txt;
                    // Inserting at Count - 1 puts each chip just before the retained last child,
                    // so chips keep the order of SelectedTags and that child stays at the end. For
                    // tags A and B the panel ends up as A, B, last child.
                    newTaskDialog.TagWrapPanel.Children.Insert(newTaskDialog.TagWrapPanel.Children.Count - 1, brd);
                }

                // Exceptions while the dialog runs are reported. A TargetInvocationException
                // always triggers an alert, a log entry and a JSON dump of the task. Any other
                // exception does the same unless its message contains
                // "ElementNotAvailableException", in which case it is only sent to
                // Service.SaveNewAgentException. The finally block always hides the dialog and
                // clears foreBorder.
                try
                {
                    newTaskDialog.ShowDialog();
                }
                catch (TargetInvocationException exp)
                {
                    Alert.Show(AlertType.Alert, App.Message("solution_E080"));
                    Logger.Error(exp.Message);
                    WriteLogForNewTaskVM(vm);
                    Service.SaveNewAgentException(exp);
                }
                catch (Exception exp)
                {
                    if (!exp.Message.Contains("ElementNotAvailableException"))
                    {
                        Alert.Show(AlertType.Alert, App.Message("solution_E080"));
                        Logger.Error(exp.Message);
                        WriteLogForNewTaskVM(vm);
                    }
                    Service.SaveNewAgentException(exp);

                }
                finally
                {
                    newTaskDialog.Hide();
                    this.foreBorder.Visibility = Visibility.Collapsed;
                }


            });

            Messenger.Default.Register<NewProjectViewModel>(this, (vm) =>
            {
                // A NewProjectViewModel message opens the project editor for the task it carries,
                // through the same path as the navigation "edit list" event.
                OnEditProject(this, new ProjectEventArgs(vm.Task));
            });

            // The message is the dialog itself; this window only becomes its owner and shows it
            // modally.
            Messenger.Default.Register<CommentInputDialog>(this, (view) =>
            {
                view.Owner = this;
                view.ShowInTaskbar = false;
                view.ShowDialog();
            });

            // The reminder dialog has no owner and is modeless, so several can be open at once.
            // Topmost is set after Show, once the window exists.
            Messenger.Default.Register<AutoReminderViewModel>(this, (vm) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AutoRemindDialog autoRemindDialog = new AutoRemindDialog();
                    autoRemindDialog.DataContext = vm;

                    autoRemindDialog.Show();
                    autoRemindDialog.Topmost = true;
                }), System.Windows.Threading.DispatcherPriority.Background, null);

            });
            Messenger.Default.Register<SmartAddTaskDialog>(this, (p) =>
            {
                // A SmartAddTaskDialog message only drops the shared reference; the dialog it
                // carries is not touched, and the next quick-task hotkey creates a new one.
                _smartAddTaskDialog = null;

            });

            //显示ProjectDeleteWarningView窗体
            Messenger.Default.Register<ProjectDeleteWarningView>(this, (p) =>
            {
                // Each delete/complete warning view arrives as the message object and is shown
                // modally over this window, after which the overlay is cleared.
                p.Owner = this;
                p.ShowInTaskbar = false;
                p.ShowDialog();
                this.foreBorder.Visibility = Visibility.Collapsed;
            });

            //显示GoalDeleteWarningView窗体
            Messenger.Default.Register<GoalDeleteWarningView>(this, (p) =>
            {
                p.Owner = this;
                p.ShowInTaskbar = false;
                p.ShowDialog();
                this.foreBorder.Visibility = Visibility.Collapsed;
            });

            //显示ProjectCompleteWarningView窗体
            Messenger.Default.Register<ProjectCompleteWarningView>(this, (p) =>
            {
                p.Owner = this;
                p.ShowInTaskbar = false;
                p.ShowDialog();
                this.foreBorder.Visibility = Visibility.Collapsed;
            });
            //清空SearchBox的文字命令
            Messenger.Default.Register<ClearSearchBoxDescMessage>(this, (p) =>
            {
                // Clears and closes the search box when a view model asks for it.
                this.SearchBox.ClearAndClose();
            });

            //显示周日的日程规划MessageBoxView窗体
            Messenger.Default.Register<ShowDailyPlanMessage>(this, m =>
            {
                // Each ShowDailyPlanMessage creates a new topmost, modeless plan prompt; the field
                // keeps only the latest one.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.dailyPlan = new Presentation.View.Plan.PlanPromptView();
                    this.dailyPlan.Topmost = true;
                    this.dailyPlan.Show();
                    this.foreBorder.Visibility = Visibility.Collapsed;

                }), System.Windows.Threading.DispatcherPriority.Background, null);
            });

            //显示晚间自动弹出的今日开始复盘MessageView窗体
            Messenger.Default.Register<DailyReviewingMessage>(this, m =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The prompt appears only when no review is stored for today. The lookup key
                    // is today's date as year, month and day digits without separators, so a
                    // review saved earlier the same day suppresses it.
                    var lastReview = Service.GetDailyReviewByDate(DateTime.Now.ToString("yyyyMMdd"));
                    if (lastReview == null)
                    {
                        dailyReviewingView = new Presentation.View.Review.DailyReviewPromptView();
                        dailyReviewingView.Topmost = true;

                        dailyReviewingView.Show();
                        this.foreBorder.Visibility = Visibility.Collapsed;
                    }

                }), System.Windows.Threading.DispatcherPriority.Background, null);
            }); 

            // A tag chosen in the tag filter unchecks "All" and "Untagged"
            Messenger.Default.Register<ClearTagStatusMessage>(this, m =>
            {
                this.tagAllRb.IsChecked = false;
                this.tagUnTaggedRb.IsChecked = false;
            });

            //显示查看是否复盘当日计划的MessageView窗体
            Messenger.Default.Register<CheckHistoryReviewMessage>(this, m =>
            {
                // Shows a modal reminder for the date in the message, with the text built from the
                // DailyReview_HistoryReview format string and the formatted date, and passes that
                // same date to the view through ReviewDate.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this._checkHistoryReviewView = new Presentation.View.Review.DailyReviewHistoryReminderView();
                    this._checkHistoryReviewView.txt.Text = string.Format(App.Message("DailyReview_HistoryReview"), Application.DateHelper.DateTimeFormater.ToDateString(m.HistoryDate));

                    this._checkHistoryReviewView.ReviewDate = m.HistoryDate;

                    this._checkHistoryReviewView.ShowInTaskbar = false;
                    this._checkHistoryReviewView.Owner = this;
                    this._checkHistoryReviewView.ShowDialog();
                    this.foreBorder.Visibility = Visibility.Collapsed;

                }), System.Windows.Threading.DispatcherPriority.Background, null);
            });
 
            #region 左侧列表的编辑 Goal、List、搜索Filter
          
            //显示编辑Goal窗体
            Messenger.Default.Register<EditGoalMessage>(this, (m) =>
            {
                // The goal is reloaded from Service by its UUID, so the editor works on the stored
                // copy rather than the object inside the message.
                this.OnEditGoal(this, new Pelrovel.im.ViewModel.GoalEventArgs(Service.GetGoalByUUID(m.goal.UUID)));
            });

            #endregion
            //编辑并新建List
            Messenger.Default.Register<NewProjectCommandMessage>(this, (m) =>
            {

                // These command messages from view models go through the same handlers as the
                // taskbar "add" menu items.
                taskBarIconMenuAddProject_Click(null, null);
            });
            Messenger.Default.Register<NewGoalCommandMessage>(this, (m) =>
            {
                taskBarIconMenuAddGoal_Click(null, null);
            });
            Messenger.Default.Register<NewContextCommandMessage>(this, (m) =>
            {
                taskBarIconMenuAddContext_Click(null, null);
            });
        }

        /// <summary>
        /// Confirm handler of the freeze alert: it sends the pending frozen task as a plain object,
        /// then closes the alert.
        /// </summary>
        private void Freeze_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<object>(project);
            Alert.CloseAlert();
        }
        /// <summary>
        /// Chooses the UI language. On first run, when the registry has no language, the thread
        /// culture is saved and loaded; otherwise the saved language is loaded, which also makes it
        /// the thread culture. The finally block then loads the thread culture again, so after a
        /// normal run the saved language applies, and after a SecurityException the thread's
        /// existing culture applies.
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                // 检查系统语言设置
                if (RegistryUtils.GetLanguage() == null)
                    {
                        string culture = Thread.CurrentThread.CurrentCulture.Name;
                        RegistryUtils.SetLanguage(culture);
                        LoadLanguageResouse(culture);
                    }
                    else
                    {
                        LoadLanguageResouse(RegistryUtils.GetLanguage());
                    }


            }
            catch (System.Security.SecurityException ex)
            {
                Logger.ErrorException("Exception: ", ex);
            }
            finally
            {
                string culture = Thread.CurrentThread.CurrentCulture.Name;

                // 加载语言资源
                LoadLanguageResouse(culture);
            }
        }

        private string GetUpdateVersion()
        {
            // Returns the version string reported by Api.GetVersion.
            return Api.GetVersion().version;
        }





        private void Upgrade()
        {
            // The upgrade prompt is modeless and has no owner.
            var cView = new Pelrovel.im.View.UpgradeAlert();
            cView.Show();
        }

        /// <summary>
        /// These properties are set before base initialization so they are in place before the
        /// window is first shown. WPF requires WindowStyle None whenever AllowsTransparency is
        /// true.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.AllowsTransparency = true;
            base.OnInitialized(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Forces the close to go ahead whatever an earlier handler chose.
            e.Cancel = false;
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Switches the thread culture and brings the matching string dictionary to the front. Only
        /// dictionaries already merged into the application resources and loaded from a Source are
        /// considered. For "fr-FR" the path looked for is
        /// "Presentation/Resource/StringResource.fr-FR.xaml"; if that is not merged, the en-US file
        /// is used instead. If neither is found, the resources stay as they are.
        /// </summary>
        public static void LoadLanguageResouse(string Culture)
        {
            // new CultureInfo throws for a culture name the system does not recognise, and in that
            // case no dictionary is changed.
            var cn = new CultureInfo(Culture);
            Thread.CurrentThread.CurrentCulture = cn;

            List<ResourceDictionary> list = new List<ResourceDictionary>();
            foreach (var item in System.Windows.Application.Current.Resources.MergedDictionaries)
            {
                if (item.Source != null)
                {
                    list.Add(item);
                }
            }
            var requestedCulture = string.Format("Presentation/Resource/StringResource.{0}.xaml", Culture);
            var resourceDictionary =
                list.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));

            if (resourceDictionary == null)
            {
                requestedCulture = "Presentation/Resource/StringResource.en-US.xaml";
                resourceDictionary =
                    list.FirstOrDefault(d => d.Source.OriginalString == (requestedCulture));
            }
            if (resourceDictionary != null)
            {
                // Removing and adding again moves the dictionary to the end of MergedDictionaries.
                // WPF looks up merged dictionaries from last to first, so its strings now override
                // the other language files.
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }
        /// <summary>
        /// Reapplies the language, then refreshes the static group labels on MainViewModel, which
        /// are read once and would otherwise keep the old language.
        /// </summary>
        public static void reloadLanguageResouse(string Culture)
        {
            LoadLanguageResouse(Culture);
            var mainViewModel = ViewModelLocator.MainStatic;
            MainViewModel.GROUPSTRING_UNGROUPED = ResourceHandler.GetMessage("GroupUngrouped");
            MainViewModel.GROUPSTRING_CONTEXT = ResourceHandler.GetMessage("GroupContext");
            MainViewModel.GROUPSTRING_PROJECT = ResourceHandler.GetMessage("GroupProject");
            MainViewModel.GROUPSTRING_STARTTIME = ResourceHandler.GetMessage("GroupStartTime");
            MainViewModel.GROUPSTRING_DEADLINE = ResourceHandler.GetMessage("GroupDeadline");
            MainViewModel.GROUPSTRING_PRIORITY = ResourceHandler.GetMessage("GroupPriority");
            MainViewModel.GROUPSTRING_CONTACT = ResourceHandler.GetMessage("GroupContact");
            MainViewModel.GROUPSTRING_COMPLETION = ResourceHandler.GetMessage("GroupCompletion");
            MainViewModel.GROUPSTRING_STATUS = ResourceHandler.GetMessage("GroupStatus");
            MainViewModel.GROUPSTRING_BOX = ResourceHandler.GetMessage("GroupBox");
        }

        /// <summary>
        /// Registers both global hotkeys from registry values and fills in defaults. An empty value
        /// is replaced by "Ctrl+Shift+M" or "Ctrl+Alt+N"; a one-character value such as "K" becomes
        /// "Ctrl+Shift+K" or "Ctrl+Alt+K" and is saved back; any longer value is parsed as it is.
        /// Any exception is logged and reported, and loading continues with the remaining steps.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var hotkey = RegistryUtils.GetWinShowHotKey();
                if (hotkey == null || hotkey.Trim() == "")
                {
                    RegistryUtils.SetWinShowHotKey("Ctrl+Shift+M");
                    this.SetWinShowHotKeys(UtilityMethods.GetKeys("Ctrl+Shift+M"));
                }
                else if (hotkey.Length < 2)
                {
                    RegistryUtils.SetWinShowHotKey("Ctrl+Shift+" + hotkey);
                    this.SetWinShowHotKeys(UtilityMethods.GetKeys("Ctrl+Shift+" + hotkey));
                }
                else
                {
                    this.SetWinShowHotKeys(UtilityMethods.GetKeys(RegistryUtils.GetWinShowHotKey()));
                }

                var hotkey1 = RegistryUtils.GetQuickTaskHotKey();
                if (hotkey1 == null || hotkey1.Trim() == "")
                {
                    RegistryUtils.SetQuickTaskHotKey("Ctrl+Alt+N");
                    this.SetQuickTaskHotKeys(UtilityMethods.GetKeys("Ctrl+Alt+N"));
                }
                else if (hotkey1.Length < 2)
                {
                    RegistryUtils.SetQuickTaskHotKey("Ctrl+Alt+" + hotkey1);
                    this.SetQuickTaskHotKeys(UtilityMethods.GetKeys("Ctrl+Alt+" + hotkey1));
                }
                else
                {
                    this.SetQuickTaskHotKeys(UtilityMethods.GetKeys(RegistryUtils.GetQuickTaskHotKey()));
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.Message);
                Service.SaveNewAgentException(exp);
            }
            // Gives the settings view a reference to this window.
            settingView._ownerWindow = this;

            // Global hotkeys remain registered with the system until disposed, so they are
            // released when the window closes.
            this.Closed += (s, arg) =>
            {
                if (winShowHotkey != null)
                    this.winShowHotkey.Dispose();

                if (quickTaskHotkey != null)
                    this.quickTaskHotkey.Dispose();
            };

            // Requires PelrovelCache.UserInfo to be loaded. If no lunch-break start time is set
            // yet, a modal schedule setup window opens with this window's view model.
            if (MainViewModel.PelrovelCache.UserInfo.LunchBreakStartTime == null || String.IsNullOrWhiteSpace(MainViewModel.PelrovelCache.UserInfo.LunchBreakStartTime))
            {
                new Presentation.View.PreSettingScheduleWindow()
                {
                    ShowInTaskbar = false,
                    Owner = this,
                    DataContext = this.DataContext
                }.ShowDialog();
            }
        }


        #region Hotkey


        /// <summary>
        /// Registers Ctrl+Alt plus a single key. The previous hotkey is disposed first, and only
        /// the letters A to Z create a new one. For any other key no hotkey is registered, yet the
        /// method still returns true. It returns false only when the HotKey constructor throws.
        /// </summary>
        internal bool SetQuickTaskHotKey(Keys key)
        {
            if (this.quickTaskHotkey != null)
                this.quickTaskHotkey.Dispose();
            //只接受A～Z的字母键
            if ((key >= Keys.A && key <= Keys.Z))
            {
                try
                {
                    this.quickTaskHotkey = new HotKey(this, HotKey.KeyFlags.MOD_ALT | HotKey.KeyFlags.MOD_CONTROL, key);

                    this.quickTaskHotkey.OnHotKey += hotKeyQuickTask_OnHotKey;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 设置快速添加Task窗体的快捷键
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        internal bool SetQuickTaskHotKeys(List<Keys> keys)
        {
            // Collects modifier flags from the list: the first modifier assigns the flag and later
            // ones are ORed in. keyStr lists all keys, for logging only.
            var type = HotKey.KeyFlags.MOD_None;
            var keyStr = string.Empty;
            keys.ForEach(p =>
            {
                keyStr += (string.Format("{0} ", p.ToString()));
            }
                );
            var key = Keys.NoName;
            if (this.quickTaskHotkey != null)
                this.quickTaskHotkey.Dispose();
            try
            {
                foreach (var k in keys)
                {
                    if (k == Keys.Alt)
                    {
                        if (type != HotKey.KeyFlags.MOD_None)
                            type = type | HotKey.KeyFlags.MOD_ALT;
                        else
                            type = HotKey.KeyFlags.MOD_ALT;
                    }
                    if (k == Keys.Control)
                    {
                        if (type != HotKey.KeyFlags.MOD_None)
                            type = type | HotKey.KeyFlags.MOD_CONTROL;
                        else
                            type = HotKey.KeyFlags.MOD_CONTROL;
                    }
                    // The else belongs to this Shift test alone, so every key except Shift,
                    // including Alt and Control, is stored as key and the last such entry wins.
                    // For [Control, Shift, M] the result is flags Control|Shift and key M. For a
                    // list ending in Control, key would be Control.
                    if (k == Keys.Shift)
                    {
                        if (type != HotKey.KeyFlags.MOD_None)
                            type = type | HotKey.KeyFlags.MOD_SHIFT;
                        else
                            type = HotKey.KeyFlags.MOD_SHIFT;
                    }
                    else
                    {
                        key = k;
                    }
                }
                // The HotKey constructor throws when registration fails; the catch below then
                // shows the quick-task hotkey alert and returns false.
                this.quickTaskHotkey = new HotKey(this, type, key);
                this.quickTaskHotkey.OnHotKey += hotKeyQuickTask_OnHotKey;

            }
            catch (Exception)
            {
                Alert.Show(AlertType.Alert, string.Format("\"{0}\"{1}", App.Message("SettingViewQuickTask"), App.Message("HotKeyContent")));
                return false;
            }

            // Only a successful registration is logged, with the setting's display name and the
            // key list.
            Logger.Info(string.Format("{0}: {1}", App.Message("SettingViewQuickTask"), keyStr));
            return true;
        }

        /// <summary>
        /// 设置显示主界面的快捷键
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        internal bool SetWinShowHotKeys(List<Keys> keys)
        {
            var type = HotKey.KeyFlags.MOD_None;
            var keyStr = string.Empty;
            keys.ForEach(p =>
            {
                keyStr += (string.Format("{0} ", p.ToString()));
            }
                );
            var key = Keys.NoName;
            if (this.winShowHotkey != null)
            {
                this.winShowHotkey.OnHotKey -= hotKey_OnHotKey;
                this.winShowHotkey.Dispose();
            }
            try
            {
                foreach (var k in keys)
                {
                    if (k == Keys.Alt)
                    {
                        if (type != HotKey.KeyFlags.MOD_None)
                            type = type | HotKey.KeyFlags.MOD_ALT;
                        else
                            type = HotKey.KeyFlags.MOD_ALT;
                    }
                    if (k == Keys.Control)
                    {
                        if (type != HotKey.KeyFlags.MOD_None)
                            type = type | HotKey.KeyFlags.MOD_CONTROL;
                        else
                            type = HotKey.KeyFlags.MOD_CONTROL;
                    }
                    if (k == Keys.Shift)
                    {
                        if (type != HotKey.KeyFlags.MOD_None)
                            type = type | HotKey.KeyFlags.MOD_SHIFT;
                        else
                            type = HotKey.KeyFlags.MOD_SHIFT;
                    }
                    else
                    {
                        key = k;
                    }
                }


                this.winShowHotkey = new HotKey(this, type, key);
                this.winShowHotkey.OnHotKey -= hotKey_OnHotKey;
                this.winShowHotkey.OnHotKey += hotKey_OnHotKey;
            }
            catch (Exception)
            {
                Alert.Show(AlertType.Alert, string.Format("\"{0}\"{1}", App.Message("SettingViewHotKeyMainForm"), App.Message("HotKeyContent")));
                return false;
            }

            Logger.Info(string.Format("{0}: {1}", App.Message("SettingViewHotKeyMainForm"), keyStr));
            return true;
        }

        /// <summary>
        /// Ctrl+Shift counterpart of SetQuickTaskHotKey: the letters A to Z only, true for keys
        /// that are ignored, and false with an alert when registration throws.
        /// </summary>
        internal bool SetWinShowHotKey(Keys key)
        {
            if (this.winShowHotkey != null)
                this.winShowHotkey.Dispose();
            //只接受A～Z的字母键
            if ((key >= Keys.A && key <= Keys.Z))
            {
                try
                {
                    this.winShowHotkey = new HotKey(this, HotKey.KeyFlags.MOD_CONTROL | HotKey.KeyFlags.MOD_SHIFT, key);

                    this.winShowHotkey.OnHotKey += hotKey_OnHotKey;
                }
                catch (Exception)
                {
                    Alert.Show(AlertType.Alert, string.Format("\"{0}\"{1}", App.Message("SettingViewHotKeyMainForm"), App.Message("HotKeyContent")));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Toggles the main window. Presses closer than 0.2 seconds to the last accepted one are
        /// dropped; with presses at t, t+0.15 and t+0.25 seconds, the second is ignored and the
        /// third is handled. An inactive window is activated and shown if hidden. An active,
        /// visible window is hidden, and an active but hidden one is shown.
        /// </summary>
        private void hotKey_OnHotKey()
        {
            if ((DateTime.Now - _triggerTime).TotalSeconds < .2)
                return;

            _triggerTime = DateTime.Now;
            if (!this.IsActive)
            {
                this.Activate();
                if (this.Visibility != Visibility.Visible)
                {
                    this.Show();
                    this.Focus();//这两行是兼容非最小化时的激活方式。
                }
            }
            else
            {
                if (this.Visibility != Visibility.Visible)
                {
                    this.Show();
                    this.Focus();
                }
                else
                {
                    this.Hide();
                }
            }

        }

        /// <summary>
        /// 全局热键控制快速任务添加对话框
        /// </summary>
        private void hotKeyQuickTask_OnHotKey()
        {
            // Nothing happens while the Login window is the application's main window, that is,
            // while logged out.
            if (System.Windows.Application.Current.MainWindow is Login)
            {
                return;
            }
            // An existing quick-add dialog is activated and shown again instead of creating
            // another.
            if (_smartAddTaskDialog != null)
            {
                if (!_smartAddTaskDialog.IsActive)
                {
                    _smartAddTaskDialog.Activate();
                }
                if (_smartAddTaskDialog.Visibility != Visibility.Visible)
                {
                    _smartAddTaskDialog.Show();
                }
            }
            else
            {
                // A new dialog gets a new task with a fresh Guid. Its Activated handler pushes it
                // to the foreground, and the content box is focused before the dialog is shown.
                _smartAddTaskDialog = new SmartAddTaskDialog(Task.CreateTask(Guid.NewGuid()));
                _smartAddTaskDialog.Activated += _smartAddTaskDialog_Activated;
                _smartAddTaskDialog.contentTb.Focus();
                if (_smartAddTaskDialog.Visibility != Visibility.Visible)
                {
                    _smartAddTaskDialog.Show();
                }
            }

        }

        /// <summary>
        /// 让SmartAddTaskDialog窗体始终显示在顶端
        /// </summary>
        /// <param name="sender">SmartAddTaskDialog</param>
        /// <param name="e"></param>
        private void _smartAddTaskDialog_Activated(object sender, EventArgs e)
        {
            try
            {
                // The handle comes from the activated window itself. SetForegroundWindow's result
                // is ignored, and any exception is only logged.
                var window = sender as System.Windows.Window;
                if (window != null)
                {
                    var hwnd = new WindowInteropHelper(window).Handle;

                    SetForegroundWindow(hwnd);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Set window topmost error.", ex);
            }

        }

        #endregion

        private void HandleMinimizeClike(object sender, RoutedEventArgs e)
        {
            // Minimize hides the window entirely, so it disappears from the taskbar and can be
            // brought back only by the hotkey, a "Show" message or the tray menu.
            this.Hide();
        }

        private void HandleCloseClick(object sender, RoutedEventArgs e)
        {
            // The close button only hides the window; the application keeps running.
            this.Hide();
        }

        /// <summary>
        /// Hides the window and starts the final sync, unless it is already running or has
        /// finished. Repeated clicks therefore start at most one sync, and the application shuts
        /// down once it completes.
        /// </summary>
        private void taskBarIconMenuClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            if (!_closingWorker.IsBusy && !_closingSyncDone)
            {
                _closingWorker.RunWorkerAsync();
            }
        }

         
        private void taskBarIconMenuPreference_Click(object sender, RoutedEventArgs e)
        {
         
        }

        /// <summary>
        /// Logout path from the tray menu. Without a MainViewModel nothing happens. An account
        /// flagged IsArrearaged logs out at once. Otherwise the user-specific menu items and the
        /// window are hidden while UserDataClearUpDialog asks the user. A false result restores
        /// both, and any other result, null included, logs out.
        /// </summary>
        internal void taskBarIconMenuLogout_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
            var mainvm = this.DataContext as MainViewModel;
            if (mainvm == null)
                return;
            //表示用户已经欠费，可以直接登出
            if (mainvm.IsArrearaged)
            {
                this.HandlerLogout();
                return;
            }
            TaskBarIconMenuHandler(Visibility.Collapsed);
            this.Hide();


            var deleteUserDataView = new UserDataClearUpDialog();
            var answer = deleteUserDataView.ShowDialog();
            if (answer == false)
            {
                this.TaskBarIconMenuHandler(Visibility.Visible);
                this.Show();
            }
            else
            {
                this.HandlerLogout();
            }
        }

        /// <summary>
        /// Event-handler adapter so Login.LoginSuccessful can restart this window after a new
        /// login.
        /// </summary>
        internal void StartupMainWindow(object sender, EventArgs e)
        {
            this.StartupWindowHandler();
        }

        /// <summary>
        /// Starts a logged-in session on this window. It makes the window the application's main
        /// window, gets the main view model from a new ViewModelLocator, subscribes to the
        /// navigation edit events and binds the view model as DataContext. Background tasks are
        /// started afterwards.
        /// </summary>
        internal void StartupWindowHandler()
        {
            Console.WriteLine("StartupWindowHandler");
            System.Windows.Application.Current.MainWindow = this;
            var factory = new ViewModelLocator();
            var mainViewModel = factory.Main;
            mainViewModel.NavigationViewModel.EditContext += this.OnEditContext;
            mainViewModel.NavigationViewModel.EditProject += this.OnEditProject;
            mainViewModel.NavigationViewModel.EditFilter += this.OnEditFilter;
            mainViewModel.NavigationViewModel.EditGoal += this.OnEditGoal;
            this.DataContext = mainViewModel;
            TaskBarIconMenuHandler(Visibility.Visible);

            //升级功能
            if (!App.IsGreen)
            {
                // Runs on a thread-pool thread: it waits 10 seconds, checks for a newer version,
                // and shows the upgrade prompt back on the UI thread only when there is one. It is
                // skipped entirely when App.IsGreen is set.
                Action upgradeAction = () =>
                {
                    Thread.Sleep(10000);
                    bool isNewVersion = VersionHelper.CheckVersion();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (isNewVersion)
                        {
                            this.Upgrade();
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background, null);

                };

                upgradeAction.BeginInvoke(null, null);
            }

            // Starts both avatar downloads about 2 seconds after startup, off the UI thread, each
            // on its own BackgroundWorker.
            Action showAvatarAndContactAvatar = () =>
            {
                Thread.Sleep(2000);
                
                _avatarWorker.RunWorkerAsync();
                
                _contactAcatarWorker.RunWorkerAsync();
            };
            showAvatarAndContactAvatar.BeginInvoke(null, null);
        }

        #region Edit List、Context、Filter
        //任务栏菜单添加Context
        private void taskBarIconMenuAddContext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reuses the shared context dialog and does nothing if it is already open. The menu
            // item is disabled while the modal dialog runs and enabled again afterwards, and the
            // dialog edits a new Box.
            var box = new Pelrovel.im.Model.Box();
            Pelrovel.im.View.NewContextDialog view = NewContextDialog.ContextDialog;
            if (view.Visibility == Visibility.Visible)
            {
                return;
            }
            view.Box = box;
            view.ShowInTaskbar = false;
            view.Owner = this;
            this.taskBarIconMenuAddContext.IsEnabled = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
            this.taskBarIconMenuAddContext.IsEnabled = true;
        }

        //任务栏菜单添加Tag
        private void taskBarIconMenuAddTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The new tag gets a fresh UUID before the dialog opens.
            var tag = new Tag { UUID = Guid.NewGuid().ToString() };
            NewTagDialog view = new NewTagDialog(tag);
            view.ShowInTaskbar = false;
            view.Owner = this;
            taskBarIconMenuAddTag.IsEnabled = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
            taskBarIconMenuAddTag.IsEnabled = true;
        }
        //任务栏菜单添加Project
        private void taskBarIconMenuAddProject_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sets up a new project task: flagged new, StartAt 0, status "active" and the Next
            // box. It is then edited in the shared project dialog with a view model built by
            // NewProjectViewModel.Create.
            var project = Task.CreateTask(Guid.NewGuid());
            project.IsNew = true;
            project.StartAt = 0;
            project.Status = "active";
            project.BoxType = Pelrovel.DataAccess.Common.BoxTypes.Next;
            NewProjectDialog view = NewProjectDialog.ProjectDialog;
            var vm = NewProjectViewModel.Create(project);
            view.DataContext = vm;

            view.ShowInTaskbar = false;
            view.Owner = this;
            taskBarIconMenuAddProject.IsEnabled = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
            taskBarIconMenuAddProject.IsEnabled = true;
        }
        private void taskBarIconMenuAddGoal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new goal is flagged IsNew and edited in a new dialog through GoalViewModel.Create;
            // OnEditGoal uses GoalViewModel.Edit for existing goals.
            var goal = new Pelrovel.DataAccess.Goal {IsNew = true};
            var view = new Pelrovel.im.View.NewGoalDialog();
            var vm = GoalViewModel.Create(goal);
            view.DataContext = vm;

            view.ShowInTaskbar = false;
            view.Owner = this;
            taskBarIconMenuAddGoal.IsEnabled = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
            taskBarIconMenuAddGoal.IsEnabled = true;
        }
        /// <summary>
        /// Shows or hides the user-specific tray menu items and their separator together. Startup
        /// passes Visible, logout and the clear-data prompt pass Collapsed.
        /// </summary>
        public void TaskBarIconMenuHandler(Visibility arg)
        {
            this.taskBarIconMenuLogout.Visibility = arg;
            this.taskBarIconMenuAddContext.Visibility = arg;
            this.taskBarIconMenuAddProject.Visibility = arg;
            this.taskBarIconMenuAddGoal.Visibility = arg;
            this.taskBarIconMenuAddTag.Visibility = arg;
            this.taskBarSeparator.Visibility = arg;
        }
        /// <summary>
        /// Edits an existing context in the shared dialog. OriginalName is set to the name the box
        /// has before editing, and the text box is filled with the same name.
        /// </summary>
        private void OnEditContext(object o, BoxEventArgs e)
        {
            NewContextDialog view = NewContextDialog.ContextDialog;
            view.OriginalName = e.Box.Name;
            view.Box = e.Box;
            view.contextTb.Text = e.Box.Name;
            view.Owner = this;
            view.ShowInTaskbar = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 点击“编辑List”的响应事件
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnEditProject(object o, ProjectEventArgs e)
        {
            NewProjectDialog view = NewProjectDialog.ProjectDialog;
            var vm = NewProjectViewModel.Create(e.Project);
            view.DataContext = vm;
            view.Owner = this;
            view.ShowInTaskbar = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Same flow as adding a goal but with GoalViewModel.Edit; the "add goal" menu item is
        /// disabled while the editor is open.
        /// </summary>
        private void OnEditGoal(object o, GoalEventArgs e)
        {
            var view = new Pelrovel.im.View.NewGoalDialog();
            var vm = GoalViewModel.Edit(e.Goal);
            view.DataContext = vm;

            view.ShowInTaskbar = false;
            view.Owner = this;
            taskBarIconMenuAddGoal.IsEnabled = false;
            view.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
            taskBarIconMenuAddGoal.IsEnabled = true;
        }
        /// <summary>
        /// Unlike the parameterless filter dialogs, this one passes the selected box to the filter
        /// view model so an existing filter is edited.
        /// </summary>
        private void OnEditFilter(object o, FilterEventArgs e)
        {
           
            AdvancedFilterDialog advancedFilter = new AdvancedFilterDialog();
            advancedFilter.Owner = this;
            advancedFilter.ShowInTaskbar = false;
             
            var filterViewModel = new AdvancedFilterViewModel(e.Box);
            advancedFilter.DataContext = filterViewModel;
            this.foreBorder.Visibility = Visibility.Visible;
            advancedFilter.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
        }
        #endregion
        /// <summary>
        /// 打开设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingBtn_Click(object sender, RoutedEventArgs e)
        {
            this.settingView.InitValues();
            var vm = this.DataContext as MainViewModel;
            vm.IsSetting = true;
        }

        /// <summary>
        /// 键盘控制代理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var mainViewModel = this.DataContext as MainViewModel;
            if (mainViewModel.IsArrearaged)
            {
                var conditions = new Conditions()
                                     {
                                         AccountExpired = true
                                     };
                Messenger.Default.Send<Conditions>(conditions);
                e.Handled = true;

            }
            if (e.Key == Key.Escape)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Writes the task being edited as JSON to the error log, next to the exception logged by
        /// the new-task handler.
        /// </summary>
        private void WriteLogForNewTaskVM(NewTaskViewModel vm)
        {
            var jsonTask = JsonTask.Build(vm.Task);
            string JsonString = Pelrovel.Business.JsonParser.ToString(jsonTask);
            Logger.Error(JsonString);
        }
        /// <summary>
        /// Ends the session. It logs out at the Api, prepares a Login window that restarts this
        /// window on success and makes it the application's main window, which also stops the
        /// quick-task hotkey. It then detaches the navigation handlers, closes the quick-add
        /// dialog, clears cached user data and the TEMP folder, and releases the view models. Last,
        /// it closes the secondary windows, hides this window and shows the login.
        /// </summary>
        private void HandlerLogout()
        {
            Api.Logout();
            var loginView = new Login();
            loginView.LoginSuccessful += (s, args) =>
            {
                this.StartupMainWindow(s, args);
                this.Show();
            };
            System.Windows.Application.Current.MainWindow = loginView;
            var mainViewModel = this.DataContext as MainViewModel;
            // Handlers are detached while DataContext still holds the view model; it is cleared a
            // few steps later.
            mainViewModel.NavigationViewModel.EditContext -= this.OnEditContext;
            mainViewModel.NavigationViewModel.EditProject -= this.OnEditProject;
            mainViewModel.NavigationViewModel.EditGoal -= this.OnEditGoal;
            if (_smartAddTaskDialog != null)
            {
                _smartAddTaskDialog.Close();
                _smartAddTaskDialog = null;
            }


            SearchBox.ClearAndClose();
            MainViewModel.PelrovelCache.UserInfo = null;
            // TEMP lives under the application's base directory. An IOException while deleting it
            // is swallowed so logout carries on.
            var tempFolder = AppDomain.CurrentDomain.BaseDirectory;
            tempFolder += @"TEMP\";
            if (Directory.Exists(tempFolder))
            {
                try
                {
                    Directory.Delete(tempFolder, true);
                }
                catch (IOException ex)
                {
                }
            }
            this.DataContext = null;
            TaskBarIconMenuHandler(Visibility.Collapsed);

            ViewModelLocator.Cleanup();

            if (newTaskDialog != null)
            {
                // The task dialog is collapsed rather than closed.
                newTaskDialog.Visibility = Visibility.Collapsed;
            }
            if (_dailyPlanView != null)
            {
                // Closing these windows runs their Closing handlers, which clear the open flags so
                // the menus create fresh windows for the next session.
                _dailyPlanView.Close();
            }
            if (_dailyReviewView != null)
            {
                _dailyReviewView.Close();
            }
            this.Hide();
            loginView.Show();

        }

        /// <summary>
        /// 点击“更多搜索条件”图片的响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedFindbtn_Click(object sender, RoutedEventArgs e)
        {

            AdvancedFilterDialog advancedFilter = new AdvancedFilterDialog();
            advancedFilter.Owner = this;
            advancedFilter.ShowInTaskbar = false;
           
            var filterViewModel = new AdvancedFilterViewModel();
            advancedFilter.DataContext = filterViewModel;


            this.foreBorder.Visibility = Visibility.Visible;
            advancedFilter.ShowDialog();
            this.foreBorder.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Handler for the window-commands close button: it hides the window, starts a server fetch
        /// through the view model, and cancels the close so the application keeps running.
        /// </summary>
        private void WindowCommands_ClosingWindow_1(object sender, ClosingWindowEventHandlerArgs args)
        {
            this.Hide();
            MainViewModel vm = this.DataContext as MainViewModel;
            vm.FetchDataFromServer(sender, args);
            args.Cancelled = true;
        }

        /// <summary>
        /// Downloads the user's avatar once per startup; started by StartupWindowHandler.
        /// </summary>
        private BackgroundWorker _avatarWorker;
        /// <summary>
        /// The refresh message is sent whatever the download returned. The cast requires DoWork to
        /// have stored a bool result.
        /// </summary>
        private void _avatarWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var isUploaded = (bool)e.Result;
            {
                Messenger.Default.Send<RefreshUserAvatarMessage>(new RefreshUserAvatarMessage());
            } 
        }

        /// <summary>
        /// Runs on a worker thread and stores DownloadUserAvatar's result for the completion
        /// handler.
        /// </summary>
        private void _avatarWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var avatarHelper = new AvatarHelper();
            var ret = avatarHelper .DownloadUserAvatar();
            e.Result = ret; 
        }

        /// <summary>
        /// Downloads the contacts' avatars in the background, in parallel with the user avatar.
        /// </summary>
        private BackgroundWorker _contactAcatarWorker;

         

        /// <summary>
        /// As with the user avatar, contacts are told to refresh regardless of the result, which
        /// must be a bool.
        /// </summary>
        private void _contactAcatarWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var isUploaded = (bool)e.Result;
            {
                Messenger.Default.Send<RefreshContactAvatarMessage>(new RefreshContactAvatarMessage());
            }
        }

        /// <summary>
        /// Runs on a worker thread and stores DownloadContactAvatar's result as the worker's
        /// result.
        /// </summary>
        private void _contactAcatarWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var avatarHelper = new AvatarHelper();
            var ret = avatarHelper.DownloadContactAvatar();
            e.Result = ret;
        }

        /// <summary>
        /// PreviewMouseDown tunnels from the window down to its children, so marking it handled
        /// while in arrears stops mouse presses from reaching any control in the window. Each
        /// blocked press also sends the account-expired alert message.
        /// </summary>
        private void this_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var mainViewModel = this.DataContext as MainViewModel;
            if (mainViewModel.IsArrearaged)
            {
                var conditions = new Conditions()
                {
                    AccountExpired = true
                };
                Messenger.Default.Send<Conditions>(conditions);
                e.Handled = true;

            }
        }
    }
}
