// Stand-ins for the obfuscator's hidden tables (feature flags and string table). No hidden text is decoded
// or written: GetString returns a marker made from the id (a valid XML name), and IsEnabled returns the value
// under which the behaviour documented at each call site runs.
namespace FeatureFlags
{
    public static class FeatureFlags
    {
        public static bool IsEnabled(int id)
        {
            switch (id)
            {
                case 16:  // Audio_Effects_Phaser applies its settings
                case 48:  // ApplyPresetDefaults applies the presets
                case 268: // the custom encoder is created
                case 272: // DV capture is initialised
                    return true;
                default:  // 40: the reset runs; 264: the AVI encoder is created; 276: the IP camera is initialised
                    return false;
            }
        }

        public static string GetString(int id)
        {
            return "string_" + id;
        }
    }
}

public static class ResourceStrings
{
    public static string OutputFileError
    {
        get { return "Unable to write to the output file"; }
    }

    public static string CrossBarConnectError
    {
        get { return "Crossbar routing cannot be changed while capture is running"; }
    }

    public static string GetString(int id)
    {
        return "resource_" + id;
    }

    public static class FeatureFlags
    {
        public static string GetString(int id)
        {
            return global::FeatureFlags.FeatureFlags.GetString(id);
        }
    }
}
