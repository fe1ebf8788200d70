/*
 * Carries a version string and an error text as plain public fields.
 */
namespace UpdateLib.Updater
{
    public class AppVersion
    {
        public string error;
        public string version;
    }
}
