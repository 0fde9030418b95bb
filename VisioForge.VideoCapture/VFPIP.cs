/*
 * Holds the size, position, format and input settings for one capture source, together with the
 * crossbar pin data for that source and the routes chosen through it. The four crossbar lists are
 * filled in from outside through their properties. CrossBar_Fill then reads them and asks
 * CrossBar_GetRelated for the companion pins. It records each route in two places: on the output
 * pin's RoutedTo and as a new entry in CrossbarConnections. Dispose clears and releases the device
 * and leaves it null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.Classes;
using System.ComponentModel;

namespace VisioForge.VideoCapture
{
    public class VFPIP : IDisposable
    {        
        /// <summary>
        /// Crossbar and crossBarOutputNames must list the output pins in the same order, because
        /// CrossBar_Fill finds an output by name here and uses that index into Crossbar.
        /// RelatedPinIndex values are indexes into these same lists.
        /// </summary>
        List<VFCrossBarOutputPin> crossBar = new List<VFCrossBarOutputPin>();
        List<VFCrossBarConnections> crossBarConnections = new List<VFCrossBarConnections>();
        List<VFCrossBarInputPin> crossbarInputs = new List<VFCrossBarInputPin>();
        List<string> crossBarOutputNames = new List<string>();
        
        /// <summary>
        /// Created with the object. After Dispose this field is null, so dsDevice then returns
        /// null.
        /// </summary>
        DSVideoCaptureSource device = new DSVideoCaptureSource();
        double frameRate;
        int height;
        int left;
        int top;
        string format;
        string input;
        string name;
        bool useBestFormat;
        int width;

        public double FrameRate
        {
            get
            {
                return this.frameRate;
            }

            set
            {
                this.frameRate = value;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }

            set
            {
                this.height = value;
            }
        }

        public int Left
        {
            get
            {
                return this.left;
            }

            set
            {
                this.left = value;
            }
        }

        public int Top
        {
            get
            {
                return this.top;
            }

            set
            {
                this.top = value;
            }
        }

        public string Format
        {
            get
            {
                return this.format;
            }

            set
            {
                this.format = value;
            }
        }  

        public string Input
        {
            get
            {
                return this.input;
            }

            set
            {
                this.input = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        public bool UseBestFormat
        {
            get
            {
                return this.useBestFormat;
            }

            set
            {
                this.useBestFormat = value;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }

            set
            {
                this.width = value;
            }
        }

        /// <summary>
        /// The setters replace the whole list. CrossBar_Fill and CrossBar_GetRelated read whatever
        /// list is current.
        /// </summary>
        public List<VFCrossBarOutputPin> Crossbar
        {
            get
            {
                return this.crossBar;
            }

            set
            {
                this.crossBar = value;
            }
        }

        public List<VFCrossBarConnections> CrossbarConnections
        {
            get
            {
                return this.crossBarConnections;
            }

            set
            {
                this.crossBarConnections = value;
            }
        }

        public List<VFCrossBarInputPin> CrossbarInputs
        {
            get
            {
                return this.crossbarInputs;
            }

            set
            {
                this.crossbarInputs = value;
            }
        }

        public List<string> CrossbarOutputs
        {
            get
            {
                return this.crossBarOutputNames;
            }

            set
            {
                this.crossBarOutputNames = value;
            }
        }

        public DSVideoCaptureSource dsDevice
        {
            get
            {
                return this.device;
            }

            set
            {
                this.device = value;
            }
        }

        /// <summary>
        /// Any exception from Clear is swallowed so that Dispose still goes on to dispose the
        /// device.
        /// </summary>
        private void DestroyDSDevice()
        {
            try
            {
                this.device.Clear();
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }        

        /// <summary>
        /// Runs the same steps whatever the flag is: clear, dispose, then null the field.
        /// Exceptions are swallowed, and if Dispose throws, the field is not nulled.
        /// </summary>
        private void Dispose(bool disposing)
        {
            DestroyDSDevice();
            try
            {
                this.device.Dispose();
                this.device = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when two routes are recorded: one to "Video Decoder Video Output" and
        /// one to its related output. Example: outputs are [that name, "Out1"] and
        /// Crossbar[0].RelatedPinIndex is 1. Inputs are ["In0", "In1"] and input 0 has
        /// RelatedPinIndex 1. With Input set to "In0", output 0 is routed from input 0, then output
        /// 1 from input 1. Connections are appended, never replaced, so repeated calls add more
        /// entries.
        /// </summary>
        [Localizable(false)]
		public bool CrossBar_Fill()
		{
            try
            {
                int iPinInput = -1;

                // Returns false before changing anything if this output name is not present.
                int iPinOutput = this.CrossbarOutputs.IndexOf("Video Decoder Video Output");
                if (iPinOutput == -1)
                {
                    return false;
                }
                else
                {
                    // Input names are compared exactly, and the first match wins.
                    for (int i = 0; i < this.CrossbarInputs.Count; i++)
                    {
                        if (Convert.ToString(this.CrossbarInputs[i].Name) == this.Input)
                        {
                            iPinInput = i;
                            break;
                        }
                    }

                    if (iPinInput == -1)
                    {
                        return false;
                    }
                    else
                    {
                        // The first route is stored before the related lookup. If a later step
                        // returns false or throws, this route stays recorded.
                        this.Crossbar[iPinOutput].RoutedTo = iPinInput;
                        VFCrossBarConnections videoConnection = new VFCrossBarConnections();
                        videoConnection.InPin = iPinInput;
                        videoConnection.OutPin = iPinOutput;
                        this.CrossbarConnections.Add(videoConnection);
                    }

                    string relatedInputPin;
                    string relatedOutputPin;
                    this.CrossBar_GetRelated(this.Input, "Video Decoder Video Output", out relatedInputPin, out relatedOutputPin);
                    // When no related output was found, the related name stays empty and normally
                    // matches no output, so the method returns false with only the first route
                    // kept.
                    iPinOutput = this.CrossbarOutputs.IndexOf(relatedOutputPin);

                    if (iPinOutput == -1)
                    {
                        return false;
                    }

                    // If no input carries the related name, iPinInput keeps the index found for
                    // Input, so the related output is routed to that same input.
                    for (int j = 0; j < this.CrossbarInputs.Count; j++)
                    {
                        if (Convert.ToString(this.CrossbarInputs[j].Name) == relatedInputPin)
                        {
                            iPinInput = j;
                            break;
                        }
                    }

                    this.Crossbar[iPinOutput].RoutedTo = iPinInput;
                    VFCrossBarConnections relatedConnection = new VFCrossBarConnections();
                    relatedConnection.InPin = iPinInput;
                    relatedConnection.OutPin = iPinOutput;
                    this.CrossbarConnections.Add(relatedConnection);

                    return true;
                }
            }
            catch
            {
            }

            // Reached only when an exception was swallowed, for example from an index out of
            // range, after zero or one route was recorded.
            return false;
		}

		/// <summary>
		/// Looks up outputPin by name and follows its RelatedPinIndex into CrossbarOutputs. It then
		/// looks up inputPin by name and follows that pin's RelatedPinIndex into CrossbarInputs.
		/// Each out value stays empty when its relation is missing. If the output is not found, or
		/// it has no related pin, both stay empty even if the input has a relation.
		/// </summary>
		protected void CrossBar_GetRelated(string inputPin, string outputPin, out string relatedInputPin, out string relatedOutputPin)
		{
            int index = 0;

            relatedInputPin = string.Empty;
            relatedOutputPin = string.Empty;

            index = this.CrossbarOutputs.IndexOf(outputPin);

            if (index == -1)
            {
                return;
            }

            try
            {
                int relatedPinIndex;

                relatedPinIndex = this.Crossbar[index].RelatedPinIndex;

                if (-1 == relatedPinIndex)
                {
                    return;
                }

                relatedOutputPin = this.CrossbarOutputs[relatedPinIndex];

                // This variable is reused for the input search. Resetting it means an input name
                // that is not found leaves relatedInputPin empty.
                relatedPinIndex = -1;

                for (int i = 0; i < this.CrossbarInputs.Count; i++)
                {
                    if (Convert.ToString(this.CrossbarInputs[i].Name) == inputPin)
                    {
                        relatedPinIndex = this.CrossbarInputs[i].RelatedPinIndex;
                        break;
                    }
                }

                // An index out of range lands in the catch below, and the out values keep what was
                // already assigned.
                if (-1 != relatedPinIndex)
                {
                    relatedInputPin = Convert.ToString(this.CrossbarInputs[relatedPinIndex].Name);
                }
            }
            catch
            {
            }
		}

	}
}
