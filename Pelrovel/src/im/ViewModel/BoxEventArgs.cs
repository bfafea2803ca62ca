/*
 * Event data carrying one model Box, stored as given with no null check.
 */
using Pelrovel.im.Model;
using System;

namespace Pelrovel.im.ViewModel
{
    public class BoxEventArgs:EventArgs
    {
        private Box _box;

        public BoxEventArgs(Box box)
        {
            Box = box;
        }

        public Box Box { get => _box; set =>_box = value; }
    }
}
