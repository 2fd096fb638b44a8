/*
 * Event data for the end of a drag: whether it was cancelled and which item was dragged. Both are
 * set in the constructor and cannot change afterwards.
 */
using System;

namespace Designer3DLib.Services
{
    public class DragDropEventArgs : EventArgs
    {
        private bool _cancelled;
        private object _item;

        public DragDropEventArgs(bool cancelled, object item)
        {
            Cancelled = cancelled;
            Item = item;
        }

        public bool Cancelled
        {
            get { return _cancelled; }
            private set { _cancelled = value; }
        }
        public object Item
        {
            get { return _item; }
            private set { _item = value; }
        }
    }
}
