/*
 * Lets users drag tasks out of list boxes and drop them on other lists or sidebar buttons, using
 * attached properties that hook mouse and drag events onto controls in XAML. Every hooked control
 * feeds one shared instance, so the drag state recorded on the source side is read by the target
 * handlers, and only one drag runs at a time. Mouse down records the pressed task or the filtered
 * selection. Mouse move starts DoDragDrop once the pointer passes the system threshold, and then
 * resets that state when the drag ends. On drop, a single "Now" task dropped inside its list is
 * reordered and the new order saved through Service. A drop on a sidebar button changes,
 * completes, trashes or schedules the tasks.
 */
namespace Pelrovel.im.ViewModel.DragDrop {
    using Pelrovel.Business;
    using Pelrovel.DataAccess;
    using Pelrovel.DataAccess.Common;
    using Pelrovel.DataAccess.Util;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// All drag state lives in instance fields of one shared object, so the source-side handlers
    /// and the target-side handlers see the same values during a drag.
    /// </summary>
    public class DragDropHelper {
        /// <summary>
        /// Created on first use through Instance; every attached control's handlers are bound to
        /// this one object.
        /// </summary>
        private static DragDropHelper instance;
        /// <summary>
        /// Mouse-down point in top-window coordinates; used both for the drag threshold and to
        /// place the dragged adorner.
        /// </summary>
        private Point initialMousePosition;
        /// <summary>
        /// Distance from the item container's top-left corner to the mouse-down point, so the
        /// adorner keeps the same grip point under the cursor.
        /// </summary>
        private Vector initialMouseOffset;
        /// <summary>
        /// The single task to drag; it stays null when the pressed item may not be dragged, and
        /// then no single drag starts.
        /// </summary>
        private object draggedData;
        private DraggedAdorner draggedAdorner;
        private InsertionAdorner insertionAdorner;
        private Window topWindow;

        private MainViewModel mainVM;
        /// <summary>
        /// Selected tasks for a multi-item drag; it is filtered again when the drag starts, and its
        /// list object is what the drop target receives.
        /// </summary>
        private List<object> draggedDataes;
        /// <summary>
        /// Chooses between draggedData and draggedDataes in the move, enter and drop handlers.
        /// </summary>
        private bool isDragMultiItems = false;

        private ItemsControl sourceItemsControl;
        private FrameworkElement sourceItemContainer;
        private ListBox sourceListBox;

        private ItemsControl targetItemsControl;
        private FrameworkElement targetItemContainer;
        private bool hasVerticalOrientation;
        /// <summary>
        /// Index in the target list at which the item would land; DecideDropTarget sets it to -1
        /// when the dragged data cannot go into the target.
        /// </summary>
        private int insertionIndex;
        private bool isInFirstHalf;
        /// <summary>
        /// Set on drag enter; on drop it selects the reorder-within-Now-list path over the
        /// sidebar-box path.
        /// </summary>
        private bool isDragTaskOfPelrovelNow;

        /// <summary>
        /// Custom clipboard format name used to both store and read the dragged data, so drags that
        /// carry other formats return null from GetData and are ignored.
        /// </summary>
        private DataFormat format = DataFormats.GetDataFormat("DragDropItemsControl");

        public DragDropHelper() {
        }

        /// <summary>
        /// Each handler wired in the property-changed callbacks is a delegate on this object, which
        /// is how separate controls share drag state.
        /// </summary>
        private static DragDropHelper Instance {
            get {
                if (instance == null)
                    instance = new DragDropHelper();
                return instance;
            }
        }

        #region IsDragSource

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
          "IsDragSource", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static bool GetIsDragSource(DependencyObject obj) {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject obj, bool value) {
            obj.SetValue(IsDragSourceProperty, value);
        }

        /// <summary>
        /// Only ItemsControls are hooked. A true value adds the three mouse handlers and any other
        /// value removes them.
        /// </summary>
        private static void IsDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ItemsControl itemsControl = obj as ItemsControl;
            if (itemsControl != null) {
                if (object.Equals(e.NewValue, true)) {
                    itemsControl.PreviewMouseLeftButtonDown += Instance.DragSource_PreviewMouseLeftButtonDown;
                    itemsControl.PreviewMouseLeftButtonUp += Instance.DragSource_PreviewMouseLeftButtonUp;
                    itemsControl.PreviewMouseMove += Instance.DragSource_PreviewMouseMove;
                } else {
                    itemsControl.PreviewMouseLeftButtonDown -= Instance.DragSource_PreviewMouseLeftButtonDown;
                    itemsControl.PreviewMouseLeftButtonUp -= Instance.DragSource_PreviewMouseLeftButtonUp;
                    itemsControl.PreviewMouseMove -= Instance.DragSource_PreviewMouseMove;
                }
            }
        }

        /// <summary>
        /// Records the drag candidate. With one or no selected items it takes the task under the
        /// pointer. With several selected it copies every selected task that passes DragableTask,
        /// for example three selected with one of them an open repeating task leaves two.
        /// </summary>
        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            sourceItemsControl = (ItemsControl)sender;
            // The source control is stored even for non-ListBox senders, but only a ListBox goes
            // on to record data.
            if (!(sender is ListBox)) return;

            sourceListBox = (ListBox)sender;
            topWindow = Window.GetWindow(sourceItemsControl);
            mainVM = topWindow.DataContext as MainViewModel;

            if (sourceListBox.SelectedItems.Count <= 1) {
                isDragMultiItems = false;
                Visual visual = e.OriginalSource as Visual;
                // TextBox或者输入内容的控件
                if (visual.ToString().Equals("System.Windows.Controls.TextBoxView")) {
                    return;
                }
                // Stored in window coordinates because the move handler compares it with
                // e.GetPosition(topWindow).
                initialMousePosition = e.GetPosition(topWindow);
                // Maps whatever element was clicked (text, border, icon) back to its item
                // container, whose DataContext is the task.
                sourceItemContainer = sourceItemsControl.ContainerFromElement(visual) as FrameworkElement;
                if (sourceItemContainer != null) {
                    Task task = sourceItemContainer.DataContext as Task;
                    if (task != null) {
                        if (!DragableTask(task)) return;
                    }

                    // Projects, tasks with assignments and archived tasks leave draggedData null,
                    // so the move handler never starts a single drag for them.
                    if (task != null &&
                        task.DataType != ItemType.project.ToString() &&
                        task.AssignmentCount == 0 &&
                        task.ArchivedAt == 0) {
                        draggedData = sourceItemContainer.DataContext;
                    }

                }
            } else {
                isDragMultiItems = true;
                initialMousePosition = e.GetPosition(topWindow);
                sourceItemContainer = sourceItemsControl.ContainerFromElement(e.OriginalSource as DependencyObject) as FrameworkElement;
                draggedDataes = new List<object>();
                if (sourceItemContainer == null) return;
                foreach (var item in sourceListBox.SelectedItems) {
                    if (item is Task && DragableTask(item as Task)) {
                        draggedDataes.Add(item);
                    }

                }
            }
        }

        /// <summary>
        /// Starts the drag only after the pointer moves past the system drag distance. Because
        /// DoDragDrop blocks until the drop or cancel, every line after it runs once the drag has
        /// ended.
        /// </summary>
        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e) {
            bool canInitializeDrag = false;
            DataObject data = null;
            if (draggedData != null && !isDragMultiItems) {
                if (IsMovementBigEnough(initialMousePosition, e.GetPosition(topWindow))) {
                    data = new DataObject(format.Name, draggedData);
                    canInitializeDrag = true;
                }

            } else if (draggedDataes != null && isDragMultiItems
                && (IsMovementBigEnough(initialMousePosition, e.GetPosition(topWindow)))) {
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // visited yet.
                for (int i = draggedDataes.Count - 1; i >= 0; i--) {
                    if (!(draggedDataes[i] is Task)) {
                        draggedDataes.RemoveAt(i);

                    }
                    if ((draggedDataes[i] as Task).ArchivedAt != 0) {
                        draggedDataes.RemoveAt(i);
                    } else if (draggedDataes[i] is Task
                        && (draggedDataes[i] as Task).DataType == ItemType.project.ToString()) {
                        (draggedDataes[i] as Task).IsSelected = false;
                        draggedDataes.RemoveAt(i);
                    }

                }

                // If filtering removed everything, no drag starts and the list stays until mouse
                // up clears it.
                if (draggedDataes.Count == 0) {
                    return;
                }
                // Marks the remaining tasks as selected so that every dragged task shows as
                // highlighted.
                draggedDataes.ForEach(delegate(object p) {
                    Task task = p as Task;
                    if (task != null) {
                        task.IsSelected = true;
                    }
                });
                // The list object itself goes into the DataObject, so drop targets receive an
                // IList rather than a Task for multi-item drags.
                data = new DataObject(format.Name, draggedDataes);
                canInitializeDrag = true;
            }
            if (canInitializeDrag && data != null) {

                // Example: mouse down at (120,300) and a container at (100,280) in the window give
                // an offset of (20,20).
                initialMouseOffset = initialMousePosition - sourceItemContainer.TranslatePoint(new Point(0, 0), topWindow);

                // The window must accept drops while dragging so that its DragOver keeps moving
                // the adorner over areas that are not targets. Its old AllowDrop value is restored
                // afterwards.
                bool previousAllowDrop = topWindow.AllowDrop;
                topWindow.AllowDrop = true;
                topWindow.DragEnter += TopWindow_DragEnter;
                topWindow.DragOver += TopWindow_DragOver;
                topWindow.DragLeave += TopWindow_DragLeave;

                // Only Move is offered, which is why the drop handler tests e.Effects for Move
                // before removing the item from its source.
                DragDropEffects effects = DragDrop.DoDragDrop(sender as DependencyObject, data, DragDropEffects.Move);

                // Cleanup after the drag: clearing both data fields stops further mouse moves from
                // starting a second drag while the button is still held.
                RemoveDraggedAdorner();
                topWindow.AllowDrop = previousAllowDrop;
                topWindow.DragEnter -= TopWindow_DragEnter;
                topWindow.DragOver -= TopWindow_DragOver;
                topWindow.DragLeave -= TopWindow_DragLeave;
                canInitializeDrag = false;
                isDragMultiItems = false;
                isDragTaskOfPelrovelNow = false;
                draggedData = null;
                draggedDataes = null;
            }
        }
        #region 释放鼠标按钮，清空备份列表
        /// <summary>
        /// A click released without a drag clears the pending candidate, so a later move with the
        /// button up cannot start a drag.
        /// </summary>
        void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            draggedData = null;
            draggedDataes = null;
        }
        #endregion
        #endregion

        #region IsDropTarget

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
          "IsDropTarget", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, IsDropTargetChanged));

        public static bool GetIsDropTarget(DependencyObject obj) {
            return (bool)obj.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(DependencyObject obj, bool value) {
            obj.SetValue(IsDropTargetProperty, value);
        }

        /// <summary>
        /// A Button gets the drop handlers and AllowDrop whatever the new value is, while an
        /// ItemsControl is hooked for true and unhooked otherwise. Button is tested first because
        /// it is not an ItemsControl.
        /// </summary>
        private static void IsDropTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            Button button = obj as Button;
            if (button != null) {
                button.AllowDrop = true;
                button.PreviewDrop += Instance.DropTarget_PreviewDrop;
                button.PreviewDragEnter += Instance.DropTarget_PreviewDragEnter;
                button.PreviewDragOver += Instance.DropTarget_PreviewDragOver;
                button.PreviewDragLeave += Instance.DropTarget_PreviewDragLeave;
            } else if (obj is ItemsControl) {
                ItemsControl itemsControl = obj as ItemsControl;
                if (object.Equals(e.NewValue, true)) {
                    itemsControl.AllowDrop = true;
                    itemsControl.PreviewDrop += Instance.DropTarget_PreviewDrop;
                    itemsControl.PreviewDragEnter += Instance.DropTarget_PreviewDragEnter;
                    itemsControl.PreviewDragOver += Instance.DropTarget_PreviewDragOver;
                    itemsControl.PreviewDragLeave += Instance.DropTarget_PreviewDragLeave;
                } else {
                    itemsControl.AllowDrop = false;
                    itemsControl.PreviewDrop -= Instance.DropTarget_PreviewDrop;
                    itemsControl.PreviewDragEnter -= Instance.DropTarget_PreviewDragEnter;
                    itemsControl.PreviewDragOver -= Instance.DropTarget_PreviewDragOver;
                    itemsControl.PreviewDragLeave -= Instance.DropTarget_PreviewDragLeave;
                }

            }
        }

        /// <summary>
        /// For a list target it works out the insertion index. For a single "Now" task dragged over
        /// a ListBox it counts the Now tasks and allows reordering only when the index is from 1 to
        /// that count plus one. Example: with 4 Now tasks an index of 3 allows it, and 0 or 6 does
        /// not.
        /// </summary>
        void DropTarget_PreviewDragEnter(object sender, DragEventArgs e) {
            // 移动的那个Item数据体
            object data = e.Data.GetData(format.Name);
            if (sender is ItemsControl) {
                targetItemsControl = (ItemsControl)sender;
                DecideDropTarget(e);
            }


            if (data != null) {
                ShowDraggedAdorner(e.GetPosition(topWindow));
                // Only single drags carry a Task here, because multi drags carry the list, so a
                // multi drag never enables reordering.
                if (data is Task) {
                    if (targetItemsControl != null && !isDragMultiItems && (data as Task).Now) {
                        if (sender is ListBox) {
                            int pelrovelNowSize = 0;
                            ListBox listBox = sender as ListBox;
                            IEnumerable items = listBox.ItemsSource;
                            foreach (var item in items) {
                                if (item is Task) {
                                    Task task = item as Task;
                                    if (task.Now) {
                                        pelrovelNowSize++;
                                    }
                                }
                            }
                            if (insertionIndex > 0 && insertionIndex <= pelrovelNowSize + 1) {
                                isDragTaskOfPelrovelNow = true;
                                CreateInsertionAdorner();
                            } else {
                                isDragTaskOfPelrovelNow = false;
                            }
                        }
                    } else {
                        isDragTaskOfPelrovelNow = false;
                    }
                }
                #region 设置横条颜色
                // Sidebar buttons show the drop bar through IsDragging. A single repeating task
                // lights up only the Completed and Trash boxes. Multi drags light up every box,
                // and their repeating tasks are filtered out on drop.
                if (sender is Button) {

                    if (!isDragMultiItems) {
                        Button button = sender as Button;
                        NavigationCommandViewModel naviVM = button.DataContext as NavigationCommandViewModel;
                        Task task = data as Task;
                        BoxTypes boxType = naviVM.Box.BoxType;
                        if (!(string.IsNullOrWhiteSpace(task.RepeatMode))) {
                            if (boxType != BoxTypes.Completed
                                && boxType != BoxTypes.Trash) {
                                return;
                            }
                        }
                        naviVM.IsDragging = true;
                    } else {
                        Button button = sender as Button;
                        NavigationCommandViewModel naviVM = button.DataContext as NavigationCommandViewModel;
                        naviVM.IsDragging = true;
                    }
                }
                #endregion
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only moves the dragged adorner and repaints the insertion bar. The insertion index and
        /// isInFirstHalf are not recomputed here, so they keep the values set on drag enter.
        /// </summary>
        void DropTarget_PreviewDragOver(object sender, DragEventArgs e) {
            object data = e.Data.GetData(format.Name);
            if (data != null) {
                ShowDraggedAdorner(e.GetPosition(topWindow));
                UpdateInsertionAdornerPosition();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the button highlight whatever the data is, so a bar shown on enter is always
        /// hidden on leave.
        /// </summary>
        void DropTarget_PreviewDragLeave(object sender, DragEventArgs e) {
            object data = e.Data.GetData(format.Name);
            //移除横条后将dragging设置为假
            if (sender is Button) {
                Button button = sender as Button;
                NavigationCommandViewModel naviVM = button.DataContext as NavigationCommandViewModel;
                naviVM.IsDragging = false;
            }
            if (data != null) {
                RemoveInsertionAdorner();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Two paths. A reorder inside the Now list removes the task from the source and re-inserts
        /// it at insertionIndex, then saves the new Now order. Any other drop with our data applies
        /// the target sidebar box to the dragged tasks.
        /// </summary>
        void DropTarget_PreviewDrop(object sender, DragEventArgs e) {
            object data = e.Data.GetData(format.Name);
            if (data != null && isDragTaskOfPelrovelNow && !(sender is Button)) {
                int removedIdx = -1;
                if (data != null) {
                    if ((e.Effects & DragDropEffects.Move) != 0) {
                        removedIdx = RemoveItemFromItemsControl(sourceItemsControl, data);
                    }

                    // 删除没有被移除成功或者在同一列表中被移除了Item，指示位置调整
                    if (removedIdx != -1 && sourceItemsControl == targetItemsControl) {
                        // Removing an item above the insertion point shifts later items up by one.
                        // Example: item 2 dropped at index 5 in the same list is inserted at index
                        // 4.
                        if (removedIdx < insertionIndex) {
                            insertionIndex--;
                        }
                    }
                    InsertItemInItemsControl(targetItemsControl, data, insertionIndex);

                    RemoveDraggedAdorner();
                    RemoveInsertionAdorner();

                    // The order is read back from the ListBox after the insert, so the saved UUID
                    // order matches what is on screen.
                    List<Task> pelrovelNowTasks = new List<Task>();
                    if (sender is ListBox) {
                        ListBox listBox = sender as ListBox;
                        foreach (var item in listBox.ItemsSource) {
                            if (item is Task) {
                                Task task = item as Task;
                                if (task.Now) {
                                    pelrovelNowTasks.Add(task);
                                }
                            }
                        }

                    }
                    IEnumerable<string> uuidList = pelrovelNowTasks.Select(delegate(Task t) { return t.UUID; });
                    Service.UpdatePelrovelNow(uuidList.ToList<string>());

                }
            } else if (data != null) {
                // The adorners go first because the code below can return early.
                RemoveDraggedAdorner();
                RemoveInsertionAdorner();
                if (sender is Button) {
                    Button button = (Button)sender;

                    NavigationCommandViewModel naviVM = button.DataContext as NavigationCommandViewModel;
                    List<Task> taskList = new List<Task>();
                    // The selection highlight is cleared on every dropped task.
                    if (isDragMultiItems) {
                        foreach (var item in data as IList) {
                            Task task = item as Task;
                            if (task != null) {
                                task.IsSelected = false;
                                taskList.Add(task);
                            }
                        }
                    } else {
                        (data as Task).IsSelected = false;
                        taskList.Add(data as Task);
                    }
                    // Completed and Trash accept every task. Other boxes drop repeating tasks, and
                    // if none remain nothing changes.
                    BoxTypes box = naviVM.Box.BoxType;
                    if (box != BoxTypes.Completed
                        && box != BoxTypes.Trash) {
                        taskList.RemoveAll(delegate(Task t) { return !string.IsNullOrWhiteSpace(t.RepeatMode); });
                    }
                    naviVM.IsDragging = false;
                    if (taskList.Count == 0) return;

                    // Tasks dropped on any box stop being completed and leave the Now list. The
                    // Now list is read, edited and saved once for each such task, so each save
                    // keeps the earlier removals.
                    foreach (Task task in taskList) {
                        if (task.CompletedAt != 0) {
                            task.CompletedAt = 0;
                            this.mainVM._completedTaskList.Remove(task);
                        }
                        if (task.Now) {
                            task.Now = false;
                            List<string> pelrovelNowUUIDList = Service.GetPelrovelNowTaskNUUIDs();
                            pelrovelNowUUIDList.Remove(task.UUID);
                            Service.UpdatePelrovelNow(pelrovelNowUUIDList);
                        }
                    }
                    // Completed, Trash and Scheduled go through the main view model. Scheduling
                    // only opens the schedule settings for these tasks, and the dates are applied
                    // there.
                    if (box == DataAccess.Common.BoxTypes.Completed) {// 拖动到已完成，将任务立即完成
                        mainVM.CompleteTasks(taskList);

                    } else if (box == BoxTypes.Trash) { // 将任务移到回收站
                        mainVM.DeleteTasks(taskList);
                    } else if (box == BoxTypes.Scheduled) { // 将任务移到计划
                        mainVM.IsDraggingToSchedule = true;
                        mainVM.ScheduleSettingVm = new ScheduleSettingViewModel(taskList);
                    } else {
                        foreach (Task task in taskList) {
                            // Project, Context and Filter boxes keep the task's own box type, and
                            // only the matching fields below change.
                            if (box != BoxTypes.Project
                                && box != BoxTypes.Context
                                && box != BoxTypes.Filter) {
                                task.BoxType = box;
                            }
                            // 将任务移到收集箱
                            if (box == BoxTypes.Inbox) {
                                task.ProjectId = null;
                                task.ProjectName = null;

                                // 将任务移到今天
                            } else if (box == BoxTypes.Today) {
                                // Keeps the task's time of day and moves its day. Example: a start
                                // time of 14:30 adds 52,200,000 ms to the start of today.
                                task.StartAt = DateUtils.StartOfTodayMills()
                                    + System.Convert.ToInt64(task.StartAtDateTime.TimeOfDay.TotalMilliseconds);
                                // 将任务移到明天
                            } else if (box == DataAccess.Common.BoxTypes.Tomorrow) {
                                task.StartAt = DateUtils.StartOfTomorrowMills()
                                    + System.Convert.ToInt64(task.StartAtDateTime.TimeOfDay.TotalMilliseconds);
                                // 将任务移到情景
                            } else if (box == BoxTypes.Context) {
                                // The context is looked up by the button's box name, and its name
                                // and UUID are copied onto the task.
                                TContext context = Service.GetContextByName(naviVM.Box.Name);
                                task.ContextName = context.Name;
                                task.ContextId = context.UUID;
                                // 将任务移到项目
                            } else if (box == DataAccess.Common.BoxTypes.Project) {
                                // An Inbox task dropped on a project becomes a Next task, and a
                                // task put into an inactive project is made inactive too.
                                Pelrovel.DataAccess.Task project = Service.GetProjectByName(naviVM.Box.Name);
                                if (task.BoxType == BoxTypes.Inbox) {
                                    task.BoxType = BoxTypes.Next;
                                    task.Attribute = Pelrovel.DataAccess.Common.Attributes.next.ToString();
                                }
                                if (project.Status == Default.INACTIVE) {
                                    task.Actived = false;
                                }

                                task.ProjectName = project.Title;
                                task.ProjectId = project.UUID;

                            }
                            // Runs for every task after its box fields change. The Messenger call
                            // below then sends the whole changed list once.
                            NewTaskViewModel.HandleBoxType(task);

                        }
                        Messenger.Default.Send<List<Task>>(taskList);
                    }

                }
            }
            e.Handled = true;
        }

        #region 鼠标下面的ItemControl
        /// <summary>
        /// 鼠标下面的ItemControl
        /// </summary>
        /// <param name="e"></param>
        private void DecideDropTarget(DragEventArgs e) {
            // Sets targetItemContainer and insertionIndex for the point under the pointer.
            // Example: the lower half of the container at index 2 gives 3. Empty space below the
            // items appends at itemCount, an empty list gives 0, and data the list cannot hold
            // gives -1 with no drop effect.
            int itemCount = targetItemsControl.Items.Count;

            object draggedItem = e.Data.GetData(format.Name);
            if (IsDropDataTypeAllowed(draggedItem)) {
                if (itemCount > 0) {
                    // Orientation is taken from the first container's host panel and is used for
                    // every item.
                    hasVerticalOrientation = HasVerticalOrientation(targetItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement);

                    targetItemContainer = targetItemsControl.ContainerFromElement(e.OriginalSource as DependencyObject) as FrameworkElement;
                    if (targetItemContainer != null) {
                        Point hoverPosition = e.GetPosition(targetItemContainer);
                        isInFirstHalf = IsInFirstHalf(targetItemContainer, hoverPosition, hasVerticalOrientation);
                        insertionIndex = targetItemsControl.ItemContainerGenerator.IndexFromContainer(targetItemContainer);
                        if (!isInFirstHalf) {
                            insertionIndex++;
                        }
                    } else {

                        targetItemContainer = targetItemsControl.ItemContainerGenerator.ContainerFromIndex(itemCount - 1) as FrameworkElement;
                        isInFirstHalf = false;
                        insertionIndex = itemCount;

                    }

                } else {
                    targetItemContainer = null;
                    insertionIndex = 0;
                }
            } else {
                targetItemContainer = null;
                insertionIndex = -1;
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// A generic IList&lt;T&gt; source accepts the data only if T is assignable from its
        /// runtime type. For example, a List&lt;object&gt; from a multi drag is refused by a list
        /// of Task. A non-generic IList, or a control with no ItemsSource, accepts anything, and
        /// null data is always refused.
        /// </summary>
        private bool IsDropDataTypeAllowed(object draggedItem) {
            bool isDropDataTypeAllowed;
            IEnumerable itemsSource = targetItemsControl.ItemsSource;

            if (draggedItem != null) {
                if (itemsSource != null) {
                    Type draggedType = draggedItem.GetType();
                    Type collectionType = itemsSource.GetType();
                    Type collectionInterface = collectionType.GetInterface("IList`1");
                    if (collectionInterface != null) {
                        Type[] genericArguments = collectionInterface.GetGenericArguments();
                        isDropDataTypeAllowed = genericArguments[0].IsAssignableFrom(draggedType);
                    } else if (typeof(IList).IsAssignableFrom(collectionType)) {
                        isDropDataTypeAllowed = true;
                    } else {
                        isDropDataTypeAllowed = false;
                    }
                } else {
                    isDropDataTypeAllowed = true;
                }
            } else {
                isDropDataTypeAllowed = false;
            }

            return isDropDataTypeAllowed;
        }

        /// <summary>
        /// True when either axis alone reaches the system minimum drag distance, so a purely
        /// horizontal move is enough.
        /// </summary>
        public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition) {
            return (Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance) ||
              (Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance);
        }

        /// <summary>
        /// Defaults to vertical. Only a StackPanel or WrapPanel host can report horizontal, and any
        /// other panel counts as vertical.
        /// </summary>
        public static bool HasVerticalOrientation(FrameworkElement itemContainer) {
            bool hasVerticalOrientation = true;

            if (itemContainer != null) {
                Panel itemsHostPanel = VisualTreeHelper.GetParent(itemContainer) as Panel;
                if (itemsHostPanel is StackPanel) {
                    StackPanel s = itemsHostPanel as StackPanel;
                    hasVerticalOrientation = (s.Orientation == Orientation.Vertical);
                } else {
                    if (itemsHostPanel is WrapPanel) {
                        WrapPanel w = itemsHostPanel as WrapPanel;
                        hasVerticalOrientation = (w.Orientation == Orientation.Vertical);
                    }
                }
            }

            return hasVerticalOrientation;
        }

        /// <summary>
        /// Example: a container 40 high with the pointer at Y 15 gives true, so the drop lands
        /// before that item.
        /// </summary>
        public static bool IsInFirstHalf(FrameworkElement container, Point clickedPoint, bool hasVerticalOrientation) {
            if (hasVerticalOrientation) {
                return clickedPoint.Y < container.ActualHeight / 2;
            } else {
                return clickedPoint.X < container.ActualWidth / 2;
            }
        }

        #endregion

        #region 插入
        /// <summary>
        /// Inserts into Items when there is no ItemsSource, otherwise into the source list. A
        /// collection that is neither IList nor IList&lt;T&gt; is left as it is.
        /// </summary>
        public static void InsertItemInItemsControl(ItemsControl itemsControl, object itemToInsert, int insertionIndex) {
            if (itemToInsert != null) {
                IEnumerable itemList = itemsControl.ItemsSource;
                if (itemList == null) {
                    itemsControl.Items.Insert(insertionIndex, itemToInsert);
                } else {
                    if (itemList is IList) {
                        (itemList as IList).Insert(insertionIndex, itemToInsert);
                    } else {
                        Type collectionType = itemList.GetType();
                        Type collectionInterface = collectionType.GetInterface("IList`1");
                        if (collectionInterface != null) {
                            MethodInfo insertMethodgeneric = collectionType.GetMethod("Insert");
                            insertMethodgeneric.Invoke(itemList, new object[] { insertionIndex, itemToInsert });
                        }
                    }
                }
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// Returns the index the item had, or -1 if it was null or not found. The index comes from
        /// the Items view and is applied to ItemsSource, so this relies on the view having the same
        /// order as the source.
        /// </summary>
        public static int RemoveItemFromItemsControl(ItemsControl itemsControl, object itemToRemove) {
            int itemIndex = -1;

            if (itemToRemove != null) {
                itemIndex = itemsControl.Items.IndexOf(itemToRemove);
                if (itemIndex != -1) {
                    IEnumerable itemList = itemsControl.ItemsSource;
                    if (itemList == null) {
                        itemsControl.Items.RemoveAt(itemIndex);
                    } else {
                        if (itemList is IList) {
                            (itemList as IList).RemoveAt(itemIndex);
                        } else {
                            Type collectionType = itemList.GetType();
                            Type collectionInterface = collectionType.GetInterface("IList`1");
                            if (collectionInterface != null) {
                                MethodInfo removeMethodgeneric = collectionType.GetMethod("RemoveAt");
                                removeMethodgeneric.Invoke(itemList, new object[] { itemIndex });
                            }
                        }
                    }
                }
            }

            return itemIndex;
        }
        #endregion
        #endregion

        #region DragDropTemplate

        /// <summary>
        /// Template that the dragged adorner uses to draw the dragged data; it is read from the
        /// source control.
        /// </summary>
        public static readonly DependencyProperty DragDropTemplateProperty = DependencyProperty.RegisterAttached(
          "DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper), new UIPropertyMetadata(null));

        public static DataTemplate GetDragDropTemplate(DependencyObject obj) {
            return (DataTemplate)obj.GetValue(DragDropTemplateProperty);
        }

        public static void SetDragDropTemplate(DependencyObject obj, DataTemplate value) {
            obj.SetValue(DragDropTemplateProperty, value);
        }

        #endregion

        #region ShowDraggedAdorner/RemoveDraggedAdorner
        /// <summary>
        /// The adorner is created once per drag, on the source control's layer, and then only
        /// moved. Example: offset (20,20), mouse down (120,300) and current point (150,340) place
        /// it at (50,60).
        /// </summary>
        private void ShowDraggedAdorner(Point currentPosition) {
            if (draggedAdorner == null) {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(sourceItemsControl as Visual);
                draggedAdorner = new DraggedAdorner(draggedData, DragDropHelper.GetDragDropTemplate(sourceItemsControl), sourceItemContainer, adornerLayer);
            }
            draggedAdorner.SetPosition(currentPosition.X - initialMousePosition.X + initialMouseOffset.X, currentPosition.Y - initialMousePosition.Y + initialMouseOffset.Y);
        }

        private void RemoveDraggedAdorner() {
            if (draggedAdorner != null) {
                draggedAdorner.Detach();
                draggedAdorner = null;
            }
        }
        #endregion

        #region CreateInsertionAdorner/UpdateInsertionAdornerPosition/RemoveInsertionAdorner

        /// <summary>
        /// No bar is drawn when the pointer was not over an item container.
        /// </summary>
        private void CreateInsertionAdorner() {
            if (targetItemContainer != null) {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(targetItemContainer as Visual);
                insertionAdorner = new InsertionAdorner(hasVerticalOrientation, isInFirstHalf, targetItemContainer, adornerLayer);
            }

        }

        /// <summary>
        /// Repaints with the current half so the bar switches between the item's leading and
        /// trailing edge.
        /// </summary>
        private void UpdateInsertionAdornerPosition() {
            if (insertionAdorner != null) {
                insertionAdorner.IsInFirstHalf = isInFirstHalf;
                insertionAdorner.InvalidateVisual();
            }
        }

        private void RemoveInsertionAdorner() {
            if (insertionAdorner != null) {
                insertionAdorner.Detach();
                insertionAdorner = null;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The window keeps the adorner under the cursor but reports no effect, so releasing
        /// outside a target does nothing. Target handlers mark the preview events handled, so these
        /// bubbling handlers do not override them over a target.
        /// </summary>
        void TopWindow_DragEnter(object sender, DragEventArgs e) {
            ShowDraggedAdorner(e.GetPosition(topWindow));
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        void TopWindow_DragOver(object sender, DragEventArgs e) {
            ShowDraggedAdorner(e.GetPosition(topWindow));
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// Leaving the window removes the adorner, and the next enter or drag-over creates it
        /// again.
        /// </summary>
        void TopWindow_DragLeave(object sender, DragEventArgs e) {
            RemoveDraggedAdorner();
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// An open repeating task, meaning one with a RepeatMode that is neither completed nor
        /// trashed, cannot be dragged. Completed or trashed repeating tasks can.
        /// </summary>
        private static bool DragableTask(Task task) {
            if (task.RepeatMode != null
                && task.CompletedAt == 0
                && task.TrashedAt == 0) {
                return false;
            }
            return true;
        }
    }
}
