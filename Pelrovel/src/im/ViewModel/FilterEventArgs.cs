/*
 * Event data carrying a Box from the data-access layer rather than the model Box, stored through
 * the settable Box property.
 */
using Pelrovel.DataAccess;
using System;

namespace Pelrovel.im.ViewModel
{
    public class FilterEventArgs : EventArgs
    {
        private Pelrovel.DataAccess.Box _box;

        public FilterEventArgs(Pelrovel.DataAccess.Box b)
        {
            this.Box = b;
        }

        public Pelrovel.DataAccess.Box Box { get => _box; set => _box = value; }
    }
}
