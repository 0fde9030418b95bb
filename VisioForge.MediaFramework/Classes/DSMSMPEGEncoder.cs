/*
 * Encodes to an MPEG-2 file using two filters: the encoder as the main filter, and a file writer
 * that Init adds after CreateMain and gives Filename. Build then connects the encoder's free
 * output to the writer. Clear drops the writer reference, and the base Clear releases the writer
 * itself.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSMSMPEGEncoder : DSCompositeFilter
    {
        private IBaseFilter fileWriter;

        public DSMSMPEGEncoder()
        {
            Name = "MPEG-2 Encoder";
        }

        public string Filename { get; set; }

        public override bool Init(IFilterGraph2 graph)
        {
            if (!CreateMain(graph, VFNativeFilters.MPEG2Encoder))
            {
                return false;
            }

            fileWriter = AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            return fileWriter != null && SetFile(fileWriter, Filename) == 0;
        }

        public bool Build(IFilterGraph2 graph)
        {
            if (Filter == null || fileWriter == null || ConnectFilters(graph, Filter, fileWriter, Guid.Empty) != 0)
            {
                RaiseError("Unable to connect MPEG-2 encoder to file writer");
                return false;
            }

            return true;
        }

        public override void Clear()
        {
            fileWriter = null;
            base.Clear();
        }
    }
}
