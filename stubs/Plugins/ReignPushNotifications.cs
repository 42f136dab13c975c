// Stand-in for the Reign plugin's push-notification API (the plugin and the platforms' push
// services are not available here): the interface a platform's push plugin implements and the
// description it is initialised with.
namespace Reign
{
    /// <summary>
    /// What the game asks of push notifications; the game's one platform plugin
    /// (PushNotificationPlugin_WinRT) reads nothing from it.
    /// </summary>
    public class PushNotificationsDesc
    {
    }
}

namespace Reign.Plugin
{
    public interface IPushNotificationPlugin
    {
        void Init(PushNotificationsDesc desc);
    }
}
