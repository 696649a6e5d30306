/*
 * Keys for stored settings; WebHelper saves and reads Email and Token under them.
 */
namespace FingerprintReader.Helpers
{
    public enum ConfigurationKey
    {
        Email = 0,
        Token,

        MainFormTop,
        MainFormLeft,
    }
}
