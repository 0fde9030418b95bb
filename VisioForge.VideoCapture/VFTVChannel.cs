/*
 * Holds one channel's tuning data: signal presence, channel number, frequency and a progress
 * value, each with a plain getter and setter. Being a struct, it is copied on assignment. Setting
 * a property on a copy, such as a value read from a list indexer, does not change the stored one.
 * A default instance holds false and zeros.
 */
using System;

namespace VisioForge.VideoCapture
{
    public struct VFTVChannel
    {
        bool signalPresent;		    
        int channel;         
        int frequency;           
        int progress;

        public bool SignalPresent
        {
            get
            {
                return this.signalPresent;
            }

            set
            {
                this.signalPresent = value;
            }
        }

        public int Channel
        {
            get
            {
                return this.channel;
            }

            set
            {
                this.channel = value;
            }
        }

        public int Frequency
        {
            get
            {
                return this.frequency;
            }

            set
            {
                this.frequency = value;
            }
        }        
        
        public int Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                this.progress = value;
            }
        }
    }
}
