// Stand-in for the SDK's network check: the device's connection, which the host or a test can
// set, and the no-connection popup it would show (counted here).
namespace TabTale
{
    public class NetworkCheck
    {
        public bool Connected { get; set; } = true;

        public int NoConnectionPopupsShown { get; private set; }

        public bool HasInternetConnection() { return Connected; }

        public void ShowNoConnectionPopup() { NoConnectionPopupsShown++; }
    }
}
