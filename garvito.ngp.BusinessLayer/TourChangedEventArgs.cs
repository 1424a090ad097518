/*
 * Event data naming a tour and its new state, both readonly and fixed at construction.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
    public class TourChangedEventArgs : EventArgs
    {
        public readonly string Name;
        public readonly ETourState State;

        public TourChangedEventArgs(string Name_, ETourState State_)
        {
            Name = Name_; State = State_;
        }
    }
}
