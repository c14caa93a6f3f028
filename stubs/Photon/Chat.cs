// Stand-in for Photon Chat: the settings that AppSettingsExtensions fills, and the chat demo's
// ChatGui, which shows the channel a ChannelSelector asks for.
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

namespace Photon.Chat
{
    public class ChatAppSettings
    {
        public string AppIdChat, AppVersion, FixedRegion, Server, ProxyServer;
        public ushort Port;
        public ConnectionProtocol Protocol;
        public bool EnableProtocolFallback;
        public DebugLevel NetworkLogging;
    }
}

namespace Photon.Chat.Demo
{
    public class ChatGui : MonoBehaviour
    {
        public Text CurrentChannelText;

        public void ShowChannel(string channelName) => CurrentChannelText.text = channelName;
    }
}
