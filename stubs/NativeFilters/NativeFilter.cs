// Stands in for the maker's native DirectShow filters (encoders, muxers, sinks, sources): settings are kept by name and
// reported back through IVFFilterSettings, samples pass on to the connected outputs, a named file receives what arrives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    public abstract class NativeFilter : StandInFilter, IVFFilterSettings, IFileSinkFilter
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        private string fileName;

        private bool newFile;

        private FileStream file;

        protected NativeFilter(string name) : base(name)
        {
        }

        protected StandInPin PassInput { get; private set; }

        protected StandInPin PassOutput { get; private set; }

        protected void AddPassThrough(Guid majorType)
        {
            PassInput = AddInputPin("Input", majorType);
            PassOutput = AddOutputPin("Output", null);
        }

        protected override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            if (pin == PassOutput)
            {
                return PassInput.IsConnected ? new[] { PassInput.ConnectedType } : new AMMediaType[0];
            }

            return base.GetOutputTypes(pin);
        }

        public int SetParam(string name, object value)
        {
            lock (settings)
            {
                settings[name] = value;
            }

            OnParam(name, value);
            return 0;
        }

        public int GetParam(string name, out object value)
        {
            lock (settings)
            {
                return settings.TryGetValue(name, out value) ? 0 : HResult.E_INVALIDARG;
            }
        }

        protected virtual void OnParam(string name, object value)
        {
        }

        protected T Get<T>(string name, T defaultValue = default(T))
        {
            object value;
            return GetParam(name, out value) == 0 && value is T ? (T)value : defaultValue;
        }

        public int SetFileName(string pszFileName, AMMediaType pmt)
        {
            if (string.IsNullOrEmpty(pszFileName))
            {
                return HResult.E_INVALIDARG;
            }

            fileName = pszFileName;
            newFile = true;
            return 0;
        }

        protected void Report(string message)
        {
            Action<string> callback = Get<Action<string>>("ErrorCallback");
            if (callback != null)
            {
                callback(message);
            }
        }

        protected override void OnPause()
        {
            OpenFile();
        }

        protected override void OnRun()
        {
            OpenFile();
        }

        protected override void OnStop()
        {
            lock (StreamLock)
            {
                if (file != null)
                {
                    file.Dispose();
                    file = null;
                }
            }
        }

        private void OpenFile()
        {
            lock (StreamLock)
            {
                if (file != null || fileName == null)
                {
                    return;
                }

                try
                {
                    file = new FileStream(fileName, newFile ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.Read);
                    newFile = false;
                }
                catch (Exception e)
                {
                    Report("Unable to open " + fileName + ": " + e.Message);
                }
            }
        }

        protected override void OnReceive(StandInPin input, MediaSample sample)
        {
            if (file != null)
            {
                file.Write(sample.Buffer, 0, sample.Length);
            }

            if (Outputs.Any(p => p.IsConnected))
            {
                base.OnReceive(input, sample);
            }
        }
    }
}
