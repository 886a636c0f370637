/*
 * Event data carrying one settable Title string and nothing else.
 */
using System;

namespace ZendeTix.Core.Control
{
    public class TabbedIconEventArgs: EventArgs
    {
        public string Title { get; set; }
    }
}
