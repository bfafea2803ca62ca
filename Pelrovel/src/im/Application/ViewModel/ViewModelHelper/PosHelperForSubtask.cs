/*
 * Computes long sort positions for subtasks kept in ascending Pos order, leaving random gaps so a
 * new or moved item can take a value between its neighbours without renumbering the rest. Delta
 * draws a fraction from 0.20 to 0.80. Append adds that fraction of Gap after the last position,
 * and Move scales it into the gap around the target slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;

namespace Pelrovel.im.Application.ViewModel.ViewModelHelper
{
    public class PosHelperForSubtask
    {
        /// <summary>
        /// 2^30 is 1073741824, so a Delta of 0.5 places an appended item 536870912 past the last
        /// one.
        /// </summary>
        private long Gap = Convert.ToInt64(Math.Pow(2, 30));

        private double Init_Pos;

        Random rd = new Random();

        /// <summary>
        /// True when each neighbouring pair is at least MIN_GAP apart; lists of zero or one item
        /// pass, and null throws.
        /// </summary>
        private bool validate(List<SubTask> subtasks)
        {
            if (subtasks == null)
            {
                throw new ArgumentNullException();
            }
            int Num = subtasks.Count();
            if (Num <= 1)
                return true;
            int i = 1;
            SubTask previous = subtasks[0];
            for (; i < Num; i++)
            {
                SubTask current = subtasks[i];
                if (current.Pos - previous.Pos < MIN_GAP)
                    return false;
                previous = current;
            }

            return true;
        }



        private double MIN_DELTA = 20;

        private double MAX_DELTA = 80;

        private double MIN_GAP = 100;

        private double Delta()
        {
            return (MIN_DELTA + (MAX_DELTA - MIN_DELTA) * rd.NextDouble()) / 100;
        }

        public long Append(List<SubTask> subtasks)
        {
            int Num = subtasks.Count();

            if (Num == 0)
            {
                return Convert.ToInt64(Init_Pos);
            }

            SubTask last_subtask= subtasks[Num - 1];
            return Convert.ToInt64(last_subtask.Pos + Math.Round(Gap * Delta()));
        }

        public long Move(List<SubTask> subtasks, int from, int to)
        {
            if (from == to)
            {
                throw new ArgumentException();
            }
            int Num = subtasks.Count();
            if (from >= Num || to >= Num || from < 0 || to < 0)
            {
                throw new ArgumentException();
            }
            SubTask m_subtask = subtasks[from];
            double delta = Delta();
            // The target is the front, so the new position goes a Gap fraction before the current
            // first item.
            if (to == 0)
            {
                SubTask first_subtask = subtasks[0];
                return Convert.ToInt64(first_subtask.Pos - Math.Round(Gap * delta));
            }
            if (to == Num - 1)
            {
                return Append(subtasks);
            }

            // When moving down, the item still holds a slot above the target, so the next slot is
            // used: moving from 1 to 3 lands it between items 3 and 4.
            if (from < to)
                to = to + 1;
            SubTask prev = subtasks[to - 1];
            SubTask next = subtasks[to];
            long diff = next.Pos - prev.Pos;
            // A delta of 0.25 with neighbours at 1000 and 2000 gives 1250.
            return Convert.ToInt64(prev.Pos + Math.Round(diff * delta));
        }
    }
}
