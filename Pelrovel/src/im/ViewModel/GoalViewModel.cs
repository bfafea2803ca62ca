/*
 * Wraps a Goal for an editing view: the Create and Edit factories set the wrapped goal, the name
 * and notes properties read and write its fields directly, and SaveCommand stores it. Saving
 * rejects a blank name, rejects a name that another live goal already uses, and then either
 * inserts the goal at the end of the order or updates it. After a save or update it sends a
 * navigation refresh message for goals.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Pelrovel.Business;
using NLog;
using Pelrovel.DataAccess;
using Pelrovel.im.Application.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace Pelrovel.im.ViewModel {
    public class GoalViewModel : ViewModelBase {
        #region data member
        private Goal _goal;
        /// <summary>
        /// IsComplete is kept only on the view model and is never copied into the wrapped Goal.
        /// </summary>
        private bool _isComplete;
        #endregion

        #region property
        public Goal Goal {
            get { return _goal; }
            set {
                if (_goal != value) {
                    _goal = value;
                    RaisePropertyChanged(() => Goal);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GoalName" /> value.
        /// </summary>
        public string GoalName {
            // The getter reads _goal directly, so Goal must be set before GoalName or GoalNotes is
            // read.
            get { return _goal.Name; }
            set {
                if (_goal.Name != value) {
                    _goal.Name = value;

                    RaisePropertyChanged(() => GoalName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GoalNotes" /> value.
        /// </summary>
        public string GoalNotes {
            get { return _goal.Notes; }
            set {
                if (_goal.Notes != value) {
                    _goal.Notes = value;
                    RaisePropertyChanged(() => GoalNotes);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IsComplete" /> value.
        /// </summary>
        public bool IsComplete {
            get { return _isComplete; }
            set {
                if (_isComplete != value) {
                    _isComplete = value;
                    RaisePropertyChanged(() => IsComplete);
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the GoalViewModel class.
        /// </summary>
        protected GoalViewModel() {
        }

        /// <summary>
        /// Create changes the passed goal itself, giving it a fresh Id and a Pos of -1, before
        /// wrapping it. Edit wraps the goal unchanged.
        /// </summary>
        public static GoalViewModel Create(Goal goal) {
            GoalViewModel model = new GoalViewModel();

            goal.Id = Guid.NewGuid();
            goal.Pos = -1;

            model.Goal = goal;

            return model;
        }

        public static GoalViewModel Edit(Goal goal) {
            return new GoalViewModel() {
                Goal = goal
            };
        }

        #region command
        private ICommand _saveCommand;

        /// <summary>
        /// Gets the SaveCommand.
        /// </summary>
        public ICommand SaveCommand {
            get {
                if (_saveCommand == null) {
                    // The command is built on first access, and that same instance is returned
                    // afterwards.
                    _saveCommand = new RelayCommand(
                        () => {
                            // A null, empty or whitespace name makes the command return silently,
                            // with no save and no message.
                            if(string.IsNullOrWhiteSpace(this.GoalName)) {
                                return;
                            }

                            //判断是已存在同名
                            var existedGoalList = Service.GetAllLiveGoals();
                            // Goals with the same UUID are skipped, so an existing goal saved
                            // under its own unchanged name passes this check.
                            if (existedGoalList.Any(g=>g.Name == this.GoalName && g.UUID != _goal.UUID)) {
                                Messenger.Default.Send(App.Message("alert_msg_project_same_name_exists"));
                                return;
                            }
                                                      
                            if (_goal.IsNew) { // 新增
                                //必须设置该值
                                if (existedGoalList.Count != 0) {
                                    // A new goal goes after the current last one. If the highest
                                    // Pos is 2000, it gets 3000. With no live goals, it gets 0.
                                    _goal.Pos = existedGoalList.Max(g => g.Pos) + 1000;
                                }
                                else {
                                    _goal.Pos = 0;
                                }

                                // The UUID is set only on insert, right before SaveNewGoal.
                                _goal.UUID = Guid.NewGuid().ToString();
                                Service.SaveNewGoal(_goal, false); 
                            } else {
                                Service.UpdateGoal(_goal, false); // 更新
                            }

                            // 刷新
                            Messenger.Default.Send(new NavigationRefreshMessage() { type = NavigationBoxType.goal });
                        }
                    );
                }

                return _saveCommand;
            }
        }
        #endregion
    }
}
