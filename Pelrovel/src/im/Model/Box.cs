/*
 * A sidebar box as the view models see it: a system box, a context, a project, a goal or a saved
 * filter, with the UUID of the record it stands for, its name, its stored grouping and its type.
 * BuildBox makes one from each kind of record.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;

namespace Pelrovel.im.Model
{
    public class Box
    {
        public string UUID { get; set; }
        public string Name { get; set; }
        public string GroupBy { get; set; }
        public BoxTypes BoxType { get; set; }

        /// <summary>
        /// False only for a project whose Status is not "active" (a frozen project).
        /// </summary>
        public bool IsActive { get; set; }

        public Box()
        {
            IsActive = true;
        }

        public static Box BuildBox(TContext context)
        {
            return new Box
            {
                UUID = context.UUID,
                Name = context.Name,
                GroupBy = context.GroupBy,
                BoxType = BoxTypes.Context
            };
        }

        public static Box BuildBox(Pelrovel.DataAccess.Task project)
        {
            return new Box
            {
                UUID = project.UUID,
                Name = project.Title,
                GroupBy = project.GroupBy,
                BoxType = BoxTypes.Project,
                IsActive = project.Status == Default.ACTIVE
            };
        }

        public static Box BuildBox(Goal goal)
        {
            return new Box
            {
                UUID = goal.UUID,
                Name = goal.Name,
                BoxType = BoxTypes.Goal
            };
        }

        public static Box BuildBox(Pelrovel.DataAccess.Box filter)
        {
            return new Box
            {
                UUID = filter.UUID,
                Name = filter.Name,
                GroupBy = filter.GroupBy,
                BoxType = BoxTypes.Filter
            };
        }
    }
}
