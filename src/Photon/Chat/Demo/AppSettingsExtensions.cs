/*
 * Copies the Photon Realtime connection settings into a new ChatAppSettings, so chat uses the same
 * app id, version, region, protocol, server and proxy.
 */
using Photon.Realtime;


namespace Photon.Chat.Demo
{
    public static class AppSettingsExtensions
    {
        /// <summary>An extension for AppSettings class that converts it into a ChatAppSettings class.</summary>
        /// <remarks>If you modify the appSettings returned, it will not change this appSettings instance!</remarks>
        /// <param name="appSettings">The AppSettings instance to convert.</param>
        /// <returns>A new ChatAppSettings instance, set to the values of the provided appSettings.</returns>
        public static ChatAppSettings GetChatSettings(this AppSettings appSettings)
        {
            // Null replaces the fixed region when best-region selection is on, and the server when
            // the default name server is used; the int port is narrowed to ushort.
            return new ChatAppSettings()
            {
                AppIdChat = appSettings.AppIdChat,
                AppVersion = appSettings.AppVersion,
                FixedRegion = appSettings.IsBestRegion ? null : appSettings.FixedRegion,
                NetworkLogging = appSettings.NetworkLogging,
                Protocol = appSettings.Protocol,
                EnableProtocolFallback = appSettings.EnableProtocolFallback,
                Server = appSettings.IsDefaultNameServer ? null : appSettings.Server,
                Port = (ushort)appSettings.Port,
                ProxyServer = appSettings.ProxyServer            
            };
        }
    }
}
