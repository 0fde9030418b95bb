/*
 * Creates a native network sink, opens it on a port with a client limit, records the resulting
 * port and host URL, and hands the sink to the writer filter as its IVFFilterSettings
 * "NetworkSink" parameter. Clear closes and releases the sink and drops the writer reference.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSWMNetworkSink : DSSimpleBaseFilter
    {
        public IWMWriterNetworkSink dsWMWriterNetworkSink;

        public object fileSink;

        public DSWMNetworkSink()
        {
            Name = "WM Network Sink";
        }

        public string URL { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Returns false when the sink cannot be created, the writer lacks IVFFilterSettings, the
        /// port fails to open, or SetParam returns nonzero. A sink created before a failure stays
        /// assigned until Clear.
        /// </summary>
        public bool Open(IBaseFilter writer, int maxClients, int port)
        {
            dsWMWriterNetworkSink = DSHelper.CreateFilter(new Guid(VFNativeFilters.WMNetworkSink)) as IWMWriterNetworkSink;
            IVFFilterSettings settings = writer as IVFFilterSettings;
            if (dsWMWriterNetworkSink == null || settings == null)
            {
                RaiseError("Unable to create WM network sink");
                return false;
            }

            fileSink = writer as IFileSinkFilter;
            dsWMWriterNetworkSink.SetMaximumClients(maxClients);
            // port is passed by ref, so Port and the error message both use its value after the
            // call.
            int hr = dsWMWriterNetworkSink.Open(ref port);
            if (hr != 0)
            {
                RaiseError("Unable to open network port " + port + ": " + DsError.GetErrorText(hr));
                return false;
            }

            Port = port;
            string url;
            URL = dsWMWriterNetworkSink.GetHostURL(out url) == 0 ? url : null;
            return settings.SetParam("NetworkSink", dsWMWriterNetworkSink) == 0;
        }

        public override void Clear()
        {
            if (dsWMWriterNetworkSink != null)
            {
                dsWMWriterNetworkSink.Close();
                DSHelper.ReleaseCOM(dsWMWriterNetworkSink);
                dsWMWriterNetworkSink = null;
            }

            fileSink = null;
            base.Clear();
        }
    }
}
