/*
 * Event data that carries a single edited rectangle value.
 */
using System;
using System.Windows;

namespace Teldalia.TrafficLane.Client.Platform.CanvasEditor.Event
{
    public class RectEditedEventArgs : EventArgs
    {
        public Rect Value { get; set; }
    }
}
