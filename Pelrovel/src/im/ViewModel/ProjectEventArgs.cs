/*
 * Event data carrying a project as a data-access Task, spelled out in full because
 * System.Threading.Tasks also defines Task.
 */
using Pelrovel.DataAccess;
using System;
using System.Threading.Tasks;

namespace Pelrovel.im.ViewModel
{
    public class ProjectEventArgs : EventArgs
    {
        private Pelrovel.DataAccess.Task _project;

        public ProjectEventArgs(Pelrovel.DataAccess.Task project)
        {
            Project = project;
        }

        public Pelrovel.DataAccess.Task Project { get => _project; set => _project = value; }
    }
}
