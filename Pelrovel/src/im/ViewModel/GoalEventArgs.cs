/*
 * Event data carrying one data-access Goal, which receivers can also replace through the public
 * setter.
 */
using System;
using Pelrovel.DataAccess;

namespace Pelrovel.im.ViewModel
{
    public class GoalEventArgs : EventArgs
    {
        private Goal _goal;

        public GoalEventArgs(Goal goal)
        {
            Goal = goal;
        }

        public Goal Goal { get => _goal; set => _goal = value; }
    }
}
