/*
 * Edits a user-defined task filter and converts it to and from a Box record. A filter is a
 * collection of AdvancedFilterOption rows, one per criterion kind, plus grouping, ordering and
 * direction settings. SelectedOptionNames mirrors the kinds in use and is rebuilt after each add
 * or remove. The parameterless constructor starts a new filter, the Box constructor unpacks stored
 * comma-separated fields into rows, and Options2Box packs the rows back into a Box. Context and
 * project rows show names while the Box stores UUIDs, so both directions look these up through
 * Business.Service, and private converter pairs translate priority, group and order keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
namespace Pelrovel.im.ViewModel
{
    public class AdvancedFilterViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Rows of the filter. AddNewOptionCommand skips kinds that are already present, so rows
        /// added through it never repeat a kind.
        /// </summary>
        public ObservableCollection<AdvancedFilterOption> Options { get; set; }

        private List<string> _selectOptionNames;
        /// <summary>
        /// Kind names of the current rows. The whole list is reassigned each time so that the
        /// setter raises the change; changing the list in place notifies no one.
        /// </summary>
        public List<string> SelectedOptionNames {
            get { return _selectOptionNames; }
            set {
                _selectOptionNames = value;
                RaisePropertyChanged(() => SelectedOptionNames);
            }
        }


        public List<string> GroupOptionList { get; set; }

        public List<string> OrderOptionList { get; set; }

        public List<string> OrderOption2List { get; set; }

        public List<string> CombOptions { get; set; }

        public ICommand AddNewOptionCommand { get; private set; }

        public ICommand RemoveOptionCommand { get; private set; }

        public ICommand SaveFilterCommand { get; private set; }

        public ICommand ChangeSelectdOption { get; private set; }

        private string _groupOption;
        public string GroupOption
        {
            get { return _groupOption; }
            set {
                if (_groupOption != value) {
                    _groupOption = value;
                    RaisePropertyChanged("GroupOption");
                }
            }
        }

        private string _orderOption;
        public string OrderOption
        {
            get { return _orderOption; }
            set { 
                if (_orderOption != value) {
                    _orderOption = value;
                    RaisePropertyChanged("OrderOption");
                }
            }
        }

        private string _orderOption2;
        public string OrderOption2
        {
            get { return _orderOption2; }
            set { 
                if (_orderOption2 != value) {
                    _orderOption2 = value;
                    RaisePropertyChanged("OrderOption2");
                }
            }
        }


        /// <summary>
        /// Every available criterion kind, loaded by InitData. Its count caps how many rows
        /// AddNewOptionCommand will create, and its order decides which kind is added next.
        /// </summary>
        private string[] _options;

        private string _filterName;
        public string FilterName {
            get { return _filterName; }
            set {
                if (_filterName != value) {
                    _filterName = value;
                    RaisePropertyChanged(() => FilterName);
                }
            }
        }

        /// <summary>
        /// New-filter defaults: one status row set to include and today, no grouping, and ordering
        /// by start time ascending. The explicit raise after Add is needed because Add changes the
        /// list without going through the setter.
        /// </summary>
        public AdvancedFilterViewModel() {
            this.Options = new ObservableCollection<AdvancedFilterOption>();
            SelectedOptionNames = new List<string>();

            this.Options.Add(new AdvancedFilterOption { Option = "status", InExclude = "include", DateTimeOption = "today" });
            SelectedOptionNames.Add("status");
            RaisePropertyChanged(() => SelectedOptionNames);

            GroupOption = "none";
            OrderOption = "starttime";
            OrderOption2 = "asc";
            InitData();
            InitCommand();
        }

        public AdvancedFilterViewModel(Box box) {
            InitData();
            InitCommand();

            // Only boxes of the user type are accepted; any other type throws
            // InvalidOperationException.
            if (box.Type != Default.BoxType_User) {
                throw new InvalidOperationException();
            }

            FilterName = box.Name;
            OrderOption2 = box.Asc ? "asc" : "desc";
            GroupOption = UnGroupByConvert(box.GroupBy);
            OrderOption = UnOrderByConvert(box.OrderBy);

            // Each Box field that holds a value becomes one row, in the order status, priority,
            // start, deadline, context, project, tag, from, to. Option is always assigned before
            // Options because the Option setter empties the values list.
            Options = new ObservableCollection<AdvancedFilterOption>();
            if (!string.IsNullOrWhiteSpace(box.Status)) {
                AdvancedFilterOption statusOption = new AdvancedFilterOption();
                statusOption.Option = "status";
                statusOption.Options = box.Status.Split(new[] { ',' }).ToList();
                Options.Add(statusOption);
            }

            if (box.Priorities != null) {
                AdvancedFilterOption priorityOption = new AdvancedFilterOption();
                priorityOption.Option = "priority";
                // Stored priorities are digits, so "1,3" becomes the row values low and high; any
                // unknown digit reads as none.
                priorityOption.Options = box.Priorities.Split(new[] { ',' }).Select(prt => UnPriorityConverter(prt)).ToList();
                Options.Add(priorityOption);
            }

            if (!string.IsNullOrWhiteSpace(box.Start)) {
                AdvancedFilterOption startOption = new AdvancedFilterOption();
                startOption.Option = "startTime";
                // A colon marks a numeric range such as "2:5", which gives StartIndex "2" and
                // EndIndex "5"; anything else is taken as a named preset. StartIndex is set while
                // EndIndex is still null, so only the EndIndex setter can adjust the pair, and
                // "5:3" leaves StartIndex at "2". Any parts after a second colon are ignored.
                if (box.Start.Contains(':')) {
                    string[] indexes = box.Start.Split(new char[] { ':' });
                    startOption.DateTimeOption = "n:m";
                    startOption.StartIndex = indexes[0];
                    startOption.EndIndex = indexes[1];
                }
                else {
                    startOption.DateTimeOption = box.Start;
                }
                Options.Add(startOption);
            }

            if (!string.IsNullOrWhiteSpace(box.End)) {
                AdvancedFilterOption deadlineOption = new AdvancedFilterOption();
                deadlineOption.Option = "deadline";
                if (box.End.Contains(':')) {
                    string[] indexes = box.End.Split(new char[] { ':' });
                    deadlineOption.DateTimeOption = "n:m";
                    deadlineOption.StartIndex = indexes[0];
                    deadlineOption.EndIndex = indexes[1];
                }
                else {
                    deadlineOption.DateTimeOption = box.End;
                }
                Options.Add(deadlineOption);
            }


            // Null means there is no context criterion. An empty string means a row that holds
            // only the localized None entry.
            if (box.Contexts != null) {
                var contextOption = new AdvancedFilterOption();
                contextOption.Option = "context";
                if (box.Contexts == string.Empty) {
                    contextOption.Options = new List<string>();
                    contextOption.Options.Add(App.Message("None"));
                }
                else {
                    // Each UUID maps to the name of the matching live context, empty segments
                    // become None, and UUIDs with no match are dropped. So ",abc" yields None
                    // followed by the name for abc, or just None if abc is unknown.
                    var allContext = Business.Service.GetAllLiveContexts();
                    var uuids = box.Contexts.Split(new[] { ',' });
                    contextOption.Options = uuids.Select(uuid => {
                        if (uuid != "") {
                            var context = allContext.FirstOrDefault(p => p.UUID == uuid);
                            return context != null ? context.Name : null;
                        }
                        else {
                            return App.Message("None");
                        }
                    }).Where(name => name != null).ToList();
                }
                Options.Add(contextOption);
            }

            if (box.Projects != null) {
                var projectOption = new AdvancedFilterOption();
                projectOption.Option = "project";
                if (box.Projects == string.Empty) {
                    projectOption.Options = new List<string>();
                    projectOption.Options.Add(App.Message("None"));
                }
                else {
                    // Same scheme as contexts, but it matches against live or completed projects
                    // and shows their Title.
                    var allProject = Business.Service.GetAllLiveOrCompleteProjects();
                    var uuids = box.Projects.Split(new[] { ',' });
                    projectOption.Options = uuids.Select(uuid => {
                        if (uuid != "") {
                            var project = allProject.FirstOrDefault(p => p.UUID == uuid);
                            return project != null ? project.Title : null;
                        }
                        else {
                            return App.Message("None");
                        }
                    }).Where(title => title != null).ToList();
                }
                Options.Add(projectOption);

            }

            if (box.Tags != null) {
                AdvancedFilterOption tagOption = new AdvancedFilterOption();
                tagOption.Option = "tag";
                // Tags are stored as plain text; only empty segments are translated to the None
                // entry.
                tagOption.Options = box.Tags.Split(new[] { ',' }).Select(tg => tg == "" ? App.Message("None") : tg).ToList();
                Options.Add(tagOption);
            }

            // A contact row is built only when both the email list and the action are non-blank.
            // Action "in" reads as include, and any other value reads as exclude.
            if (!string.IsNullOrWhiteSpace(box.ForWordedByEmails) && !string.IsNullOrWhiteSpace(box.ForWordedByAction)) {
                AdvancedFilterOption fromOption = new AdvancedFilterOption();
                fromOption.Option = "from";
                fromOption.Contacts = box.ForWordedByEmails.Split(new char[] { ',' }).ToList();
                fromOption.InExclude = box.ForWordedByAction == "in" ? "include" : "exclude";
                Options.Add(fromOption);
            }

            if (!string.IsNullOrWhiteSpace(box.AssignToEmails) && !string.IsNullOrWhiteSpace(box.AssignToAction)) {
                AdvancedFilterOption toOption = new AdvancedFilterOption();
                toOption.Option = "to";
                toOption.Contacts = box.AssignToEmails.Split(new char[] { ',' }).ToList();
                toOption.InExclude = box.AssignToAction == "in" ? "include" : "exclude";
                Options.Add(toOption);
            }

            // A filter with no stored criteria still gets a blank status row, so the editor always
            // has at least one row.
            if (Options.Count == 0) {
                AdvancedFilterOption statusOption = new AdvancedFilterOption();
                statusOption.Option = "status";
                Options.Add(statusOption);
            }
            SelectedOptionNames = Options.Select(option => option.Option).ToList();
        }

        /// <summary>
        /// Loads the available kinds and the localized lists for grouping, ordering and direction.
        /// CombOptions is a separate copy of the kinds, so changing it leaves _options untouched.
        /// </summary>
        private void InitData() {
            _options = AdvancedFilterCommonData.Options;
            CombOptions = new List<string>(_options);

            this.GroupOptionList = AdvancedFilterCommonData.GroupOptions_Language.Select(groupby => App.Message(groupby)).ToList();

            this.OrderOptionList = AdvancedFilterCommonData.OrderOptions_language.Select(order_by => App.Message(order_by)).ToList();

            this.OrderOption2List = AdvancedFilterCommonData.Order2Options_language.Select(order_by => App.Message(order_by)).ToList();
        }

        private void InitCommand() {
            AddNewOptionCommand = new RelayCommand(() => { 
                // Once every kind has a row there is nothing left to add. Otherwise the first kind
                // in _options without a row is appended with include and today defaults, and the
                // loop stops after that one.
                if(Options.Count >= _options.Count())
                    return;
                foreach (var each in _options) {
                    if (Options.Any(p => p.Option == each)) {
                        continue;
                    }
                    Options.Add(new AdvancedFilterOption() { Option = each, InExclude = "include", DateTimeOption = "today" });
                    SelectedOptionNames = Options.Select(option => option.Option).ToList();
                    break;
                }
            });

            // Removes the first row of the given kind. The name list is rebuilt even when no row
            // matched, so afterwards it always matches Options.
            RemoveOptionCommand = new RelayCommand<string>(option => {
                AdvancedFilterOption aOption = Options.FirstOrDefault(p => p.Option == option);
                if (aOption != null) {
                    Options.Remove(aOption);
                }
                SelectedOptionNames = Options.Select(o => o.Option).ToList();
            });

            // Lets the view resync SelectedOptionNames after a row's kind changes, because editing
            // a row's Option does not touch this list.
            ChangeSelectdOption = new RelayCommand(() => SelectedOptionNames = Options.Select(o => o.Option).ToList());
        }


        /// <summary>
        /// Saving under the name of an existing user box keeps that box's UUID and Id; a new filter
        /// gets two separately generated GUIDs. Each row writes only the Box fields for its kind,
        /// rows of unknown kind are ignored, and fields with no matching row are not assigned here.
        /// </summary>
        public Box Options2Box() {
            var box = new Box();
            var editBox = Business.Service.GetUserBoxByName(this.FilterName);
            if (editBox == null) {
                box.UUID = Guid.NewGuid().ToString();
                box.Id = Guid.NewGuid();
            }
            else {
                box.UUID = editBox.UUID;
                box.Id = editBox.Id;
            }
            box.Type = Default.BoxType_User;
            box.Name = this.FilterName;
            box.Asc = (this.OrderOption2 == "asc" ? true : false);
            box.GroupBy = GroupByConvert(this.GroupOption);
            box.OrderBy = OrderByConvert(this.OrderOption);

            var allContext = Business.Service.GetAllLiveContexts();
            var allProject = Business.Service.GetAllLiveOrCompleteProjects();
            foreach (var option in this.Options) {
                switch (option.Option) {
                    case "status":
                        if (option.Options == null)
                            break;
                        var optionstatus = option.Options.ToArray();
                        // Only a single chosen status is stored; choosing none or several leaves
                        // Status null.
                        if (optionstatus.Length != 1) {
                            box.Status = null;
                        }
                        else {
                            box.Status = optionstatus[0];
                        }
                        break;
                    case "priority":
                        if (option.Options == null)
                            break;
                        // Row values low and high become "1,3", and unknown names map to "0".
                        var proi = option.Options.Select(p => PriorityConverter(p));
                        box.Priorities = string.Join(",", proi);
                        break;
                    case "startTime":
                        // A range needs both ends, or Start stays unset. StartIndex "2" and
                        // EndIndex "5" store "2:5", the same form the constructor splits back
                        // apart.
                        if (option.DateTimeOption == "n:m") {
                            if (string.IsNullOrWhiteSpace(option.StartIndex) || string.IsNullOrWhiteSpace(option.EndIndex)) {
                                break;
                            }
                            box.Start = string.Format("{0}:{1}", option.StartIndex, option.EndIndex);
                        }
                        else {
                            box.Start = option.DateTimeOption;
                        }
                        break;
                    case "deadline":
                        if (option.DateTimeOption == "n:m") {
                            if (string.IsNullOrWhiteSpace(option.StartIndex) || string.IsNullOrWhiteSpace(option.EndIndex)) {
                                break;
                            }
                            box.End = string.Format("{0}:{1}", option.StartIndex, option.EndIndex);
                        }
                        else {
                            box.End = option.DateTimeOption;
                        }
                        break;
                    case "context":
                        if (option.Options == null)
                            break;
                        // Names map back to the UUID of the first live context with that name, and
                        // the None entry becomes an empty segment. So None plus one context stores
                        // a leading comma followed by that context's UUID.
                        var cons = option.Options.Select(c => {
                            if (c != App.Message("None")) {
                                return allContext.FirstOrDefault(p => p.Name == c).UUID;
                            }
                            else {
                                return "";
                            }
                        });
                        box.Contexts = string.Join(",", cons);
                        break;
                    case "project":
                        if (option.Options == null)
                            break;
                        var projs = option.Options.Select(pj => {
                            if (pj != App.Message("None")) {
                                return allProject.FirstOrDefault(p => p.Title == pj).UUID;
                            }
                            else {
                                return "";
                            }
                        });
                        box.Projects = string.Join(",", projs);
                        break;
                    case "tag":
                        if (option.Options == null)
                            break;
                        // Inverse of the constructor's tag mapping: None becomes an empty segment.
                        var tgs = option.Options.Select(tg => tg == App.Message("None") ? "" : tg);
                        box.Tags = string.Join(",", tgs);
                        break;
                    case "from":
                        if (option.Contacts != null) {
                            box.ForWordedByEmails = string.Join(",", option.Contacts.ToArray());
                        }
                        // The action is written even when Contacts is null. Include stores "in"
                        // and exclude stores "nin", and the constructor reads anything other than
                        // "in" back as exclude.
                        box.ForWordedByAction = option.InExclude == "include" ? "in" : "nin";
                        break;
                    case "to":
                        if (option.Contacts != null) {
                            box.AssignToEmails = string.Join(",", option.Contacts.ToArray());
                        }
                        box.AssignToAction = option.InExclude == "include" ? "in" : "nin";
                        break;
                    default:
                        break;
                }
            }
            return box;
        }

        /// <summary>
        /// Converts a priority name to its stored digit. Unrecognized names fall back to "0", the
        /// same as none, so only the four known names survive a round trip through
        /// UnPriorityConverter.
        /// </summary>
        private string PriorityConverter(string priority) {
            if (priority == "none")
                return "0";
            if (priority == "low")
                return "1";
            if (priority == "medium")
                return "2";
            if (priority == "high")
                return "3";
            return "0";
        }

        private string UnPriorityConverter(string priority) {
            if (priority == "0")
                return "none";
            if (priority == "1")
                return "low";
            if (priority == "2")
                return "medium";
            if (priority == "3")
                return "high";
            return "none";
        }

        #region GROUP BY & ORDER BY CONVERTER
        /// <summary>
        /// Maps group keys to their stored names. None and any unknown key become the text "null",
        /// which is a string and not a null reference; UnGroupByConvert turns it back into none.
        /// </summary>
        private string GroupByConvert(string groupby) {
            if (groupby == "none")
                return "null";
            if (groupby == "starttime")
                return "start_at";
            if (groupby == "deadline")
                return "end_at";
            if (groupby == "priority")
                return "priority";
            if (groupby == "project")
                return "project";
            if (groupby == "context")
                return "context";
            return "null";
        }

        private string UnGroupByConvert(string groupby) {
            if (groupby == "null")
                return "none";
            if (groupby == "start_at")
                return "starttime";
            if (groupby == "end_at")
                return "deadline";
            if (groupby == "priority")
                return "priority";
            if (groupby == "project")
                return "project";
            if (groupby == "context")
                return "context";
            return "none";
        }

        /// <summary>
        /// In both directions, unknown order keys fall back to start time.
        /// </summary>
        private string OrderByConvert(string orderby) {
            if (orderby == "starttime")
                return "start_at";
            if (orderby == "deadline")
                return "end_at";
            if (orderby == "priority")
                return "priority";
            return "start_at";
        }

        private string UnOrderByConvert(string orderby) {
            if (orderby == "start_at")
                return "starttime";
            if (orderby == "end_at")
                return "deadline";
            if (orderby == "priority")
                return "priority";
            return "starttime";
        }
        #endregion
    }
}
